Shader "PU3D/Managed_Tex" { }

Shader "PU3D/Managed_Back" { }

Shader "PU3D/Managed_TexBack" { }

Shader "PU3D/Managed_TexReflTrans" { }

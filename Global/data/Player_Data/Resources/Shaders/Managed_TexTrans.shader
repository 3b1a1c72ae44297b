Shader "PU3D/Managed_TexTrans" { }

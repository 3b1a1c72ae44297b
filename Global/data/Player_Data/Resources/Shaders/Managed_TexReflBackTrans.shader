Shader "PU3D/Managed_TexReflBackTrans" { }

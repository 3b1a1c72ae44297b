Shader "PU3D/Managed_TexBackTrans" { }

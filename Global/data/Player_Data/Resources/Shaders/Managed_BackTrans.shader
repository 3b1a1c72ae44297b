Shader "PU3D/Managed_BackTrans" { }

Shader "PU3D/Managed_ReflTrans" { }

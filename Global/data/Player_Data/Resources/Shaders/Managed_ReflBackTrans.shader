Shader "PU3D/Managed_ReflBackTrans" { }

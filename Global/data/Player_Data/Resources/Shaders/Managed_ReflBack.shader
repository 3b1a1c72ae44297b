Shader "PU3D/Managed_ReflBack" { }

Shader "PU3D/Managed_TexReflBack" { }

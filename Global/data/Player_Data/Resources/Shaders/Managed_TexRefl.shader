Shader "PU3D/Managed_TexRefl" { }

Shader "PU3D/Managed_Standard" { }

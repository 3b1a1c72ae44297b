Shader "PU3D/Managed_Refl" { }

Shader "PU3D/Managed_StandardTrans" { }

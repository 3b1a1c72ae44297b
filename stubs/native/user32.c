/* Stand-in for user32.dll's GetKeyState, answering from the engine stand-in's keyboard: the start
   program reports each key it feeds through SetKeyState (Windows virtual-key codes). */
static unsigned short s_keys[256];

/* As on Windows, a key that is down has its high-order bits set (0xFF80). */
unsigned short GetKeyState(int virtKey) { return (virtKey >= 0 && virtKey < 256) ? s_keys[virtKey] : 0; }
void SetKeyState(int virtKey, int down) { if (virtKey >= 0 && virtKey < 256) s_keys[virtKey] = down ? 0xFF80 : 0; }

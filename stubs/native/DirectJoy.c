/* Stand-in for the joystick library DirectJoy (DirectInput on Windows). There are no joysticks here:
   init succeeds, no device is reported, and every query answers empty. */
#include <stdbool.h>

static const char s_empty[] = "";

bool InitDirectJoy(void *handle, bool filterXInput) { (void)handle; (void)filterXInput; return true; }
bool ReleaseDirectJoy(void) { return true; }
int GetJoyNumber(void) { return 0; }
const void *GetJoyID(int j) { (void)j; return s_empty; }
int GetJoyAxisNumber(int j) { (void)j; return 0; }
int GetJoyPOVNumber(int j) { (void)j; return 0; }
int GetJoyButtonsNumber(int j) { (void)j; return 0; }
bool UpdateJoystickData(int j) { (void)j; return false; }
const void *GetJoyAxisName(int j, int a) { (void)j; (void)a; return s_empty; }
const void *GetJoyPOVName(int j, int p) { (void)j; (void)p; return s_empty; }
float GetJoyAxisState(int j, int a) { (void)j; (void)a; return 0.0f; }
bool GetJoyButtonState(int j, int b) { (void)j; (void)b; return false; }
int GetJoyPOVDir(int j, int p) { (void)j; (void)p; return -1; }

/* Stand-in for DmacroP.DLL, the macro driver of the Rausch KS60D/KS135 scanning head (a device):
   Start_Macro hands out a zeroed MACRO_TYPE block, the other macros do nothing. */
#include <stdlib.h>

static void *macro;

void *Start_Macro(int hwnd)
{
    if (!macro) macro = calloc(1, 1024); /* MACRO_TYPE needs 2 + 5*51 + 2*11 + 191 + 6*11 bytes */
    return macro;
}

void End_Macro(void) {}
void GetTemperatur(void) {}
void RM_GetKreisen(void) {}

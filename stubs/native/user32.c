/* Stand-in for Windows' user32.dll SendMessage, which clsRauschCamControl sends to the macro driver's
   window: there is no such window here, so the message goes nowhere and 0 comes back. */
void *SendMessage(void *hWnd, unsigned int msg, int wParam, int lParam)
{
    return 0;
}

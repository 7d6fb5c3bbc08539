// Stand-in for the AX9 device: no hardware, it keeps the configuration pin setting it was given.
internal partial class Module1
{
    internal static uint ax9ConfigPin;

    internal static int AX9_SetConfigPin(uint pin)
    {
        ax9ConfigPin = pin;
        return 1;
    }
}

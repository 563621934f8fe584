// Stands in for the font setup program mfontsetup9030.exe that the install runs with /VERYSILENT:
// it installs no fonts and exits.
class Program
{
    static int Main() { return 0; }
}

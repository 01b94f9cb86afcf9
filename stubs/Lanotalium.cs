// Stand-in for the released Lanotalium program, which is not rebuilt here: mirror.sh compiles it
// with mcs into the release's Lanotalium/Lanotalium.exe, and it only records that it was started.
class Lanotalium
{
    static void Main()
    {
        System.IO.File.AppendAllText("Started.txt", "Lanotalium started\n");
    }
}

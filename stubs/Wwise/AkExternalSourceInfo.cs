// Stand-in for the Wwise Unity integration's AkExternalSourceInfo (no Wwise assembly can be had here).
public class AkExternalSourceInfo
{
    public uint idFile;     // the file the external source plays
}

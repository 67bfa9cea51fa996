namespace LansaTo.MusicGame
{
    /// <summary>
    /// Sound themes for the instruments. None means no theme is set yet; Default holds every
    /// instrument's clips and is the fallback for a theme without clips for an instrument.
    /// </summary>
    public enum MusicThemes
    {
        None,
        Default
    }
}

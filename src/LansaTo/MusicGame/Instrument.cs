namespace LansaTo.MusicGame
{
    /// <summary>
    /// The instruments the player can choose; each InstrumentController and selection button names
    /// one. Drums is the one played through DrumsController.
    /// </summary>
    public enum Instrument
    {
        Piano,
        Drums
    }
}

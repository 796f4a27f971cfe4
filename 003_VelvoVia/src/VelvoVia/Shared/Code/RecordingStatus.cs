namespace VelvoVia
{
    /// <summary>
    /// Status of a recorded route on the server (NewRouteDto.Status).
    /// </summary>
    public enum RecordingStatus
    {
        RecordingInProgress = 1,
        RecordingFinished = 2
    }
}

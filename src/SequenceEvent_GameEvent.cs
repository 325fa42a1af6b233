/// <summary>The game event that screens fire into the cinematic sequences.</summary>
public class SequenceEvent_GameEvent
{
}

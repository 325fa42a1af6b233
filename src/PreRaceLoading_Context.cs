using UnityEngine;

/// <summary>
/// Custom loading screen behaviour
/// </summary>
public class PreRaceLoading_Context : LoadingScreen_Context
{
}

using UnityEngine;

/// <summary>
/// The hose pipe's own script; RetroPipeCreator finds it on its object and disables it at start.
/// </summary>
public class HosePipe : MonoBehaviour
{
}

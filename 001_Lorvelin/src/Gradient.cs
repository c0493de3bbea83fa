using UnityEngine;

/// <summary>
/// The gradient effect on a combo score text; UISymbolComboScore switches it on while fury lasts.
/// </summary>
public class Gradient : MonoBehaviour
{
}

using UnityEngine;

// A duel screen whose content is its prefab; callers only show and hide it.
public class UIDialogDuelRanking : MonoBehaviour
{
}

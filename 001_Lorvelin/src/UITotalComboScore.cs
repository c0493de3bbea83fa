/*
 * Hides its own object once it has been active for over 1.5 seconds of frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITotalComboScore : MonoBehaviour
{
    [SerializeField]
    private Text scoreText;

    private float scoreDisplayDuration;

    private void Update()
    {
        if (gameObject.activeSelf)
        {
            scoreDisplayDuration += Time.deltaTime;
            if (scoreDisplayDuration > 1.5f)
            {
                // The timer is zeroed on hide, so each showing starts counting from zero.
                scoreDisplayDuration = 0;
                gameObject.SetActive(false);
            }
        }
    }

    public void ShowScore(int score)
    {
    }
}

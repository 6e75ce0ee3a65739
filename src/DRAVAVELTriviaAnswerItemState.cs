/*
 * Holds the label of one visual state of an answer item; the parent item sets its text and toggles
 * its GameObject.
 */
using UnityEngine;
using UI;

public class DRAVAVELTriviaAnswerItemState : MonoBehaviour
{
    #region Inspector API
    // States
    [SerializeField]
    TMPro.TextMeshProUGUI answerTmp;
    #endregion

    #region Public API
    public void SetAnswer ( string answer)
    {
        answerTmp.text = answer;
    }

    // Called from the parent MonoBehaviour
    public void SetActive (bool active)
    {
        gameObject.SetActive(active);
    }
    #endregion
}

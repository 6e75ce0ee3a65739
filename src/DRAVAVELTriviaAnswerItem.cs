/*
 * A single trivia answer button. Init sets its text and whether it is correct, OnSelect reports
 * that flag to its listener, and SetState shows the child object for the chosen EAnswerState.
 */
using UnityEngine;
using UI;
using System.Collections.Generic;

public class DRAVAVELTriviaAnswerItem : MonoBehaviour
{
    #region Inspector API
    [SerializeField]
    UButton btn;

    /// <summary>
    /// Indexed by the int value of EAnswerState, so the list order must match the enum.
    /// </summary>
    [SerializeField, Inspector.Collection(typeof(EAnswerState))]
    List<DRAVAVELTriviaAnswerItemState> states;
    #endregion

    #region Public API
    [HideInInspector]
    public BoolEventHandler OnAnswerSelected;
    #endregion

    #region Private
    bool isRight;
    EAnswerState currentState;
    #endregion

    #region Getter/ Setter
    public bool IsRight {
        get { return isRight; }
    }
    #endregion

    #region DRAVAVELTriviaAnswerItem implementation
    public void Init(bool isRight, string answer)
    {
        this.isRight = isRight;

        for (int i = 0; i < states.Count; i++)
        {
            states[i].SetAnswer(answer);
        }

        // Set State
        currentState = EAnswerState.normal;
    }

    public void OnSelect ()
    {
        if (OnAnswerSelected != null) {
            OnAnswerSelected(this, isRight);
        }
    }


    /// <summary>
    /// Hides the current state's object and shows the new one; the button is enabled only in the
    /// normal state. Init resets currentState without toggling any objects.
    /// </summary>
    public void SetState (EAnswerState state) {
        states[(int)currentState].SetActive(false);

        currentState = state;
        states[(int)currentState].SetActive(true);

        btn.enabled = currentState == EAnswerState.normal;
    }
    #endregion
}

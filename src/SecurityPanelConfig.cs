/*
 * Runs the security question: a product of two random numbers from 1 to 5, shown with one correct
 * answer and distinct wrong answers spread over the choice buttons. OnEnable and every reset call
 * FillList to draw a new question and a new correct slot. OnClickOption highlights the chosen
 * button, and OnClickSubmit compares it with that slot. A correct answer runs OnSuccess, resets
 * and hides the panel. A wrong one runs OnFailure, resets with a new question and shows a failure
 * message. The back button, subscribed only while enabled, closes the panel without running either
 * callback.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class SecurityPanelConfig : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _explanationText;
    [SerializeField]
    private TextMeshProUGUI _operationText;
    [SerializeField]
    private Button[] _buttons;

    [SerializeField]
    private string _product;

    /// <summary>
    /// _productIndex is the slot holding the correct answer; _currentSelection is the chosen slot,
    /// or -1 when nothing is chosen.
    /// </summary>
    private int _productIndex;
    private int _currentSelection;

    private List<TextMeshProUGUI> _choiceSlotsText = new List<TextMeshProUGUI>();

    public Action OnSuccess;
    public Action OnFailure;
    
    [SerializeField]
    private PlaySoundWithButton _closeSound;

    private void Awake()
    {
        for ( int i = 0 ; i < _buttons.Length ; i++ )
        {
            _choiceSlotsText.Add(_buttons[i].transform.GetComponentInChildren<TextMeshProUGUI>());
        }
    }

    private void OnEnable()
    {
        _explanationText.text = string.Format("Responda para continuar:");
        _currentSelection = -1;
        FillList();
        BackButtonInput.OnBackButtonDown += OnBackButtonPress;
    }

    private void OnDisable()
    {
        BackButtonInput.OnBackButtonDown -= OnBackButtonPress;
    }

    private void OnBackButtonPress()
    {
        _closeSound?.PlaySound();
        Close();
    }

    public int GetRandomSlot()
    {
        return Random.Range(0, _choiceSlotsText.Count);
    }

    public int GetMultiplicationProduct()
    {
        // Integer Random.Range excludes its upper bound, so each factor is 1 to 5 and the product
        // 1 to 25; for example 3 and 4 give 12.
        int multiplicand = Random.Range(1, 6);
        int multiplier = Random.Range(1, 6);
        ConcatMultsToText(multiplicand, multiplier);
        return multiplicand * multiplier;
    }

    public void FillList()
    {
        int multiplicationProduct = GetMultiplicationProduct();
        _product = multiplicationProduct.ToString();
        _productIndex = GetRandomSlot();
        List<string> distractors = new List<string>(_choiceSlotsText.Count);

        for (int i = 0; i < _choiceSlotsText.Count; i++)
        {
            // Candidates run from 1 to the product plus 12, so a product of 12 draws from 1 to 24.
            // Duplicates and the correct answer are drawn again by stepping i back; even a product
            // of 1 leaves 11 distinct wrong values.
            string distractor = Random.Range(1, multiplicationProduct + 13).ToString();
            if (distractors.Contains(distractor) || distractor == _product)
            {
                i--;
                continue;
            }
            else if (_productIndex == i)
            {
                distractors.Add(_product);
                _choiceSlotsText[i].text = _product;
                continue;
            }
            else
            {
                distractors.Add(distractor);
                _choiceSlotsText[i].text = distractor;
            }
        }
    }

    private void ConcatMultsToText(int multiplicand, int multiplier)
    {
        string op = "{0} X {1}";
        _operationText.text = string.Format(op, multiplicand, multiplier);
    }

    public void OnClickOption(int index)
    {
        _currentSelection = index;
        for (int i = 0; i < _buttons.Length; i++)
        {
            // The chosen button becomes non-interactable and is scaled to 1.15; every other button
            // returns to normal size and interaction.
            _buttons[i].interactable = i != _currentSelection;
            if (i == _currentSelection)
            {
                _buttons[i].transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
            }
            else
            {
                _buttons[i].transform.localScale = Vector3.one;
            }
        }
    }

    public void OnClickSubmit()
    {
        // Submitting with nothing chosen does nothing.
        if (_currentSelection < 0)
        {
            return;
        }
        if (_currentSelection == _productIndex)
        {
            CallSuccess();
        }
        else
        {
            CallFailure();
        }
    }

    private void ResetPanel()
    {
        for (int i = 0; i < _buttons.Length; i++)
        {
            _buttons[i].interactable = true;
            _buttons[i].transform.localScale = Vector3.one;
        }
        _currentSelection = -1;
        FillList();
    }

    public void CallSuccess()
    {
        OnSuccess?.Invoke();
        // The reset draws a new question after the callback, so the next opening starts with no
        // selection.
        ResetPanel();
        NotificationPanelController.Instance.DestroySecurityPanel();
    }

    public void CallFailure()
    {
        OnFailure?.Invoke();
        ResetPanel();
        // The failure text is set after the reset and stays until the next OnEnable restores the
        // prompt.
        _explanationText.text = L10N.Get("failedToAnswerQuestion_message");
    }

    public void Close()
    {
        NotificationPanelController.Instance.DestroySecurityPanel();
    }

}

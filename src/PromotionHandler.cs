/*
 * Opens the promotion panel. Show prepares the PromotionPanelConfig and, when its store items are
 * ready, activates the panel, blocks camera touch and fades the panel's CanvasGroup in. Otherwise
 * it shows a load error and calls onFailed. The success and close callbacks handed to the config
 * run the caller's action and then fade out, after which SelfDestroy hides the panel and restores
 * camera touch.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PromotionHandler : MonoBehaviour
{
    [SerializeField] private GameObject promotionPanel;
    [SerializeField] private PromotionPanelConfig config;
    private CanvasGroup _configGroup;

    public bool IsOpen => promotionPanel.activeSelf;
    
    private void CreatePanel()
    {
    }

    public void Show(Action onSuccess = null, Action onFailed = null, Action onOpen = null, Action onClose = null)
    {
        if (!promotionPanel) CreatePanel();
        if (!config) config = promotionPanel.GetComponentInChildren<PromotionPanelConfig>();
        if (!_configGroup)
        {
            _configGroup = config.GetComponent<CanvasGroup>();
            if (!_configGroup) _configGroup = config.gameObject.AddComponent<CanvasGroup>();
        }

        // Alpha starts at 0 so the panel stays invisible until FadeIn runs, and stays hidden if
        // setup fails.
        _configGroup.alpha = 0;

        config.Setup();
        if (config.IsInitialized())
        {
            promotionPanel.SetActive(true);
            promotionPanel.transform.localScale = Vector3.one;
            
            config.OnSuccess = () =>
            {
                onSuccess?.Invoke();
                FadeOut();
            };

            config.OnClose = () =>
            {
                onClose?.Invoke();
                FadeOut();
            };
            
            GameManagerSingleton.Instance.DisableCameraTouch();
            onOpen?.Invoke();
            FadeIn();
        }
        else
        {
            NotificationPanelController.Instance.DisplayPopupError("Erro ao carregar a Loja");
            onFailed?.Invoke();
        }
    }
    
    private void FadeIn()
    {
        // DOKill stops any fade still running on the group, so an earlier fade does not keep
        // running against this one.
        _configGroup.DOKill();
        _configGroup.DOFade(1, 0.25f).SetEase(Ease.Linear);
    }

    private void FadeOut()
    {
        _configGroup.DOKill();
        _configGroup.DOFade(0, 0.25f).SetEase(Ease.Linear).OnComplete(SelfDestroy);
    }

    public void SelfDestroy()
    {
        if (promotionPanel) promotionPanel.SetActive(false);
        GameManagerSingleton.Instance.EnableCameraTouch();
    }
}

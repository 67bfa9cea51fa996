/*
 * Drives the notification panel controller through its popup, loading, confirmation, error and
 * parental-gate dialogs on a freshly built scene. After each dialog opens or closes, it checks the
 * controller's open flags and whether touch input on the main camera is enabled. The constructor
 * resets the app and builds a camera, the panels and a back-button input. It then takes the
 * controller's instance and steps the engine once. Every test starts from that state. The tests
 * expect an open dialog to switch the camera's 2D touch layer off, and closing the dialog to
 * switch it back on.
 */
using LansaTo.Example;
using TMPro;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class PanelTests
    {
        readonly NotificationPanelController _panels;

        public PanelTests()
        {
            TestApp.Reset();
            // The controller instance is read only after Build has created the panels. The single
            // Step runs one engine frame before any test opens a dialog.
            EngineHost.Build(() =>
            {
                Boot.BuildCamera();
                Boot.BuildNotificationPanels();
                new GameObject("BackButtonInput").AddComponent<BackButtonInput>();
            });
            _panels = NotificationPanelController.Instance;
            EngineHost.Step();
        }

        /// <summary>
        /// Reads the enabled flag of the main camera's 2D touch layer. The tests expect it to be
        /// false while a panel is open and true once the panel closes.
        /// </summary>
        static bool Touch => Camera.main.GetComponent<CameraLayer2D>().enabled;

        static Transform Dialog(string name) => GameObject.Find(name).transform;

        [Fact]
        public void PopupLoadingAndConfirmationOpenAndClose()
        {
            var closed = false;
            _panels.DisplayPopupError("Sem conexão", () => closed = true);
            Assert.True(_panels.PopUpErrorPanelIsOpen && !Touch);
            Assert.Equal("Sem conexão", ShellApp.Find<TextMeshProUGUI>("Content").text);
            // The popup closes itself at about three seconds. At 2.9 s it is still open with its
            // callback not yet run; by 3.1 s it is closed, the callback has run and touch is back
            // on.
            EngineHost.RunFor(2.9f);
            Assert.False(closed);
            EngineHost.RunFor(0.2f);
            Assert.True(closed && Touch && !_panels.PopUpErrorPanelIsOpen);

            _panels.DisplayLoading();
            Assert.True(_panels.LoadingPanelIsOpen && _panels.IsAnyOpen() && !Touch);
            _panels.DestroyLoading();
            Assert.True(Touch && !_panels.IsAnyOpen());

            var confirmed = false;
            // The null argument gives no cancel callback. Only the confirm button is pressed, so
            // the test covers the confirm path and the panel closing.
            _panels.DisplayConfirmationPanel(() => confirmed = true, null, "Sair do app?", "Sim", "Não");
            var dialog = Dialog("ConfirmationPanel");
            Assert.Equal("Sair do app?", dialog.Find("Instructions").GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Não", dialog.Find("Cancel").GetComponentInChildren<TextMeshProUGUI>().text);
            dialog.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.True(confirmed && !_panels.ConfirmationPanelIsOpen && Touch);
        }

        [Fact]
        public void TheErrorPanelShowsItsTypeAndRunsRetryCancelOrTheMobileDataChoice()
        {
            var retries = 0;
            var cancels = 0;
            // NoInternet with retry disabled: back acts as cancel, running only the cancel
            // callback, so the counts go to (0, 1).
            _panels.DisplayError(() => retries++, () => cancels++, false, null, ErrorPanel.Type.NoInternet);
            var dialog = Dialog("ErrorPanel");
            Assert.Equal("no_internet", dialog.Find("Icon").GetComponent<Image>().sprite.name);
            ShellApp.PressBack();
            Assert.Equal((0, 1), (retries, cancels));
            Assert.False(_panels.ErrorPanelIsOpen);

            // With retry enabled the cancel button is hidden, and back runs the retry callback
            // instead, moving the counts from (0, 1) to (1, 1).
            _panels.DisplayError(() => retries++, () => cancels++, tryAgainEnabled: true, errorType: ErrorPanel.Type.TryAgainLater);
            Assert.Equal("error", dialog.Find("Icon").GetComponent<Image>().sprite.name);
            Assert.False(dialog.Find("Cancel").gameObject.activeSelf);
            ShellApp.PressBack();
            Assert.Equal((1, 1), (retries, cancels));

            bool? allowed = null;
            // For unallowed mobile data, ticking the toggle and confirming runs the retry callback
            // (retries from 1 to 2) and passes true to the confirm callback.
            _panels.DisplayError(() => retries++, errorCallback: null, confirmCallback: value => allowed = value, errorType: ErrorPanel.Type.UnallowedMobileData);
            Assert.Equal("warning", dialog.Find("Icon").GetComponent<Image>().sprite.name);
            dialog.Find("Toggle").GetComponent<Toggle>().isOn = true;
            dialog.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, retries);
            Assert.True(allowed);
        }

        [Fact]
        public void TheParentalGateGoesOnOnlyOnTheRightProduct()
        {
            var (passed, failed) = (0, 0);
            _panels.DisplaySecurityPanel(() => passed++, () => failed++);
            // The question is a product of two numbers from 1 to 5. Submitting with no answer
            // calls neither callback.
            Assert.Matches(@"^[1-5] X [1-5]$", ShellApp.Find<TextMeshProUGUI>("Operation").text);
            ShellApp.Find<Button>("Submit").onClick.Invoke();
            Assert.Equal((0, 0), (passed, failed));

            // A wrong answer calls the failure callback but leaves the gate open and touch off. A
            // right answer then calls success, closes the gate and turns touch back on.
            ShellApp.AnswerGate(false);
            Assert.Equal((0, 1), (passed, failed));
            Assert.True(_panels.SecurityPanelIsOpen && !Touch);
            ShellApp.AnswerGate(true);
            Assert.Equal((1, 1), (passed, failed));
            Assert.True(!_panels.SecurityPanelIsOpen && Touch);

            // Without a failure callback, a wrong answer changes no counter. Back then closes the
            // gate and plays the close click.
            _panels.DisplaySecurityPanel(() => passed++);
            ShellApp.AnswerGate(false);
            ShellApp.PressBack();
            Assert.False(_panels.SecurityPanelIsOpen);
            Assert.True(ShellApp.Played(ShellApp.Sfx, "close_click"));
            Assert.Equal((1, 1), (passed, failed));
        }
    }
}

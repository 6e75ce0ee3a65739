// The barcode jobs: a known code opens its toy, an unknown code the failed prompt, a refused camera its panel,
// leaving the scan tab (by the bar or by the failed prompt's Search) tears the scanner down.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScanTests
{
    /// <summary>
    /// Starts the test server, boots the app against the server's first URL, signs in, lets a
    /// second pass and opens the scan tab. The caller owns the returned server and disposes it with
    /// using.
    /// </summary>
    private static WebApplication OnScanTab()
    {
        WebApplication server = Harness.StartServer();
        Harness.Boot(server.Urls.First());
        Harness.SignIn();
        Harness.Step(1f);
        OpenScanTab();
        return server;
    }

    private static void OpenScanTab()
    {
        DeviceConsole.Execute("click tabs/scan");
        // Waits until the scan screen exists and no UI transition is running, so the next console
        // command acts on a settled screen.
        Assert.True(Harness.StepUntil(() => ScanScreen.Instance != null && !UIManager.Transitioning));
    }

    // Allows the camera and closes the first-use overlay; the scanner reads from the next frame.
    private static ScannerController Allow()
    {
        DeviceConsole.Execute("allow yes");
        Harness.Step(0.5f);
        // The overlay is shown only on first use, so done is clicked only while it is active. A
        // later visit in the same session skips it, as the last test checks.
        if (Harness.Field<GameObject>(ScanScreen.Instance, "onboardWrapper").activeSelf)
            DeviceConsole.Execute("click onboardWrapper/doneButton");
        Harness.Step(0.5f);
        // Reads the screen's private scanner field, which stays null while the camera is refused.
        return Harness.Field<ScannerController>(ScanScreen.Instance, "scanner");
    }

    private static void Scan(string code)
    {
        DeviceConsole.Execute("scan " + code);
        // Waits up to ten seconds for three things: the processing prompt is gone, no transition
        // runs and no web request is pending. At that point the lookup has finished and its result
        // prompt is showing.
        Assert.True(Harness.StepUntil(() => UIManager.GetInstance<ScanProcessingPrompt>() == null && !UIManager.Transitioning && !WebCallManager.IsProcessingRequest, 10f));
    }

    [Fact]
    public void KnownCodeOpensItsToyToAddAndScanningGoesOnWhenItCloses()
    {
        using (WebApplication server = OnScanTab())
        {
            DeviceConsole.Execute("allow yes");
            Harness.Step(0.5f);
            // The first grant alone leaves the onboarding overlay up. Allow then grants again and
            // closes it.
            Assert.True(Harness.Field<GameObject>(ScanScreen.Instance, "onboardWrapper").activeSelf);
            ScannerController scanner = Allow();
            // The screen's raw image shows the very texture object of the scanner's camera, not a
            // copy.
            Assert.Same(scanner.BarcodeScanner.Camera.Texture, Harness.Field<RawImage>(ScanScreen.Instance, "scanTexture").texture);

            Scan("5010993000002");
            // A successful read leaves an AudioObject in the scene, so a sound was played.
            Assert.NotNull(Object.FindObjectOfType(typeof(Audio.AudioObject)));
            ProductDetailPrompt detail = UIManager.GetInstance<ProductDetailPrompt>();
            Assert.Equal("Captain America Figure", detail.displayedProduct.title);
            DeviceConsole.Execute("click layoutAvailableForPurchase/addToCollection");
            // Adding switches the prompt to its in-collection layout once the server replies.
            // After that, the server's catalogue holds exactly that one product id in the
            // signed-in player's collection.
            Assert.True(Harness.StepUntil(() => Harness.Field<GameObject>(detail, "layoutInCollection").activeSelf, 10f));
            Assert.Equal(new[] { "1002" }, ((Server.Catalogue)server.Services.GetService(typeof(Server.Catalogue))).WithLists("player@example.com", l => l.Collection.ToList()));

            // Closing the detail prompt lets scanning go on, so a second known code opens the
            // detail for its own product.
            DeviceConsole.Execute("click backButton");
            Harness.Step(2f);
            Scan("5010993000003");
            Assert.Equal("Thor Figure", UIManager.GetInstance<ProductDetailPrompt>().displayedProduct.title);
        }
    }

    [Fact]
    public void UnknownCodeFailsThenTryAgainScansAndSearchOpensAddAToy()
    {
        using (WebApplication server = OnScanTab())
        {
            Allow();
            // The catalogue has no match for this code, so the failed prompt opens instead of a
            // detail.
            Scan("123");
            Assert.NotNull(UIManager.GetInstance<ScanFailedPrompt>());
            // Try again closes the prompt and keeps the scanner running, so the next unmatched
            // code fails again.
            DeviceConsole.Execute("click tryAgainButton");
            Harness.Step(2f);
            Assert.Null(UIManager.GetInstance<ScanFailedPrompt>());
            Scan("4006381333931");
            Assert.NotNull(UIManager.GetInstance<ScanFailedPrompt>());
            // Search leaves the scan tab for the add-a-toy screen and closes the failed prompt on
            // the way.
            DeviceConsole.Execute("click searchButton");
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(AddAToyScreen) && !UIManager.Transitioning, 5f));
            Harness.Step(1f);
            Assert.Null(UIManager.GetInstance<ScanFailedPrompt>());
            // Leaving the scan tab this way tears the scanner down too, and the bar still takes a tab.
            Assert.Null(ScanScreen.Instance);
            // Unity destroys objects at the end of a frame, so the absence of any
            // ScannerController is polled for up to a second.
            Assert.True(Harness.StepUntil(() => !Object.FindObjectsOfType(typeof(ScannerController)).Any(), 1f));
            DeviceConsole.Execute("click tabs/home");
            Assert.Equal("home", NavigationMenu.Instance.CurrentTab.name);
        }
    }

    [Fact]
    public void RefusedCameraShowsItsPanelUntilClosed()
    {
        using (WebApplication server = OnScanTab())
        {
            // Refusing the camera shows the unavailable panel, and no scanner is ever created.
            DeviceConsole.Execute("allow no");
            Harness.Step(0.5f);
            GameObject panel = Harness.Field<GameObject>(ScanScreen.Instance, "cameraUnavailablePrompt");
            Assert.True(panel.activeSelf);
            Assert.Null(Harness.Field<ScannerController>(ScanScreen.Instance, "scanner"));
            DeviceConsole.Execute("click cameraUnavailablePrompt/closeButton");
            Harness.Step(0.2f);
            Assert.False(panel.activeSelf);
        }
    }

    [Fact]
    public void LeavingTheScanTabTearsTheScannerDownAndComingBackStartsIt()
    {
        using (WebApplication server = OnScanTab())
        {
            ScannerController first = Allow();
            DeviceConsole.Execute("click tabs/wishlist");
            // Switching to the wishlist leaves only that tab's toggle on, as the next line checks
            // through the private tab list.
            Assert.True(Harness.StepUntil(() => UIManager.CurrentMainViewType == typeof(WishlistScreen) && !UIManager.Transitioning));
            Assert.Equal(new[] { "wishlist" }, Harness.Field<System.Collections.Generic.List<NavigationTab>>(NavigationMenu.Instance, "navigationTabs").Where(t => t.ToggleButton.ToggleState).Select(t => t.name));
            // Unity's overloaded == reports a destroyed object as null even though the C#
            // reference is still held, which shows the first controller was destroyed.
            Assert.True(first == null);
            Assert.Empty(Object.FindObjectsOfType(typeof(ScannerController)));

            OpenScanTab();
            DeviceConsole.Execute("allow yes");
            Harness.Step(0.5f);
            // On the second visit the permission is already known, so the onboarding overlay stays
            // hidden and the scanner reads right away.
            Assert.False(Harness.Field<GameObject>(ScanScreen.Instance, "onboardWrapper").activeSelf);
            Scan("5010993000001");
            Assert.Equal("Iron Man Figure", UIManager.GetInstance<ProductDetailPrompt>().displayedProduct.title);
        }
    }

    // The controller alone: a read stops the scanner, which restarts a second later; StopScanner ends it for good.
    [Fact]
    public void ScannerReadsOnceRestartsAfterASecondAndStopsForGood()
    {
        // No server is started; the controller is exercised on its own.
        Harness.Boot("http://127.0.0.1:9");
        Harness.Step(1f);
        ScannerController scanner = new GameObject("Scanner").AddComponent<ScannerController>();
        GameObject view = new GameObject("scanTexture");
        view.AddComponent<RectTransform>();
        view.AddComponent<AspectRatioFitter>();
        scanner.Image = view.AddComponent<RawImage>();
        System.Collections.Generic.List<string> codes = new System.Collections.Generic.List<string>();
        // Records each code the controller delivers, in order.
        scanner.OnCodeReceived += (type, code) => codes.Add(code);
        scanner.Init();
        Harness.Step(0.2f);
        DeviceConsole.Execute("scan 111");
        Harness.Step(0.1f);
        DeviceConsole.Execute("scan 222");
        Harness.Step(0.1f);
        // The first read stops the scanner, so the second code, sent 0.1 s later, is dropped.
        Assert.Equal(new[] { "111" }, codes);

        // After a further 1.2 s the one-second restart has passed, so the next code is read.
        Harness.Step(1.2f);
        DeviceConsole.Execute("scan 333");
        Harness.Step(0.1f);
        Assert.Equal(new[] { "111", "333" }, codes);

        bool stopped = false;
        scanner.StopScanner(() => stopped = true);
        // StopScanner finishes through its callback, so the test polls for it. Afterwards
        // BarcodeScanner is null, and a code sent after that stays unread even once the restart
        // delay has passed.
        Assert.True(Harness.StepUntil(() => stopped, 1f));
        Assert.Null(scanner.BarcodeScanner);
        DeviceConsole.Execute("scan 444");
        Harness.Step(1.5f);
        Assert.Equal(new[] { "111", "333" }, codes);
    }

    // The controller destroyed without StopScanner, or started a second time, stops the camera it started.
    [Fact]
    public void ScannerDestroyedOrStartedAgainStopsItsCamera()
    {
        Harness.Boot("http://127.0.0.1:9");
        Harness.Step(1f);
        ScannerController scanner = new GameObject("Scanner").AddComponent<ScannerController>();
        GameObject view = new GameObject("scanTexture");
        view.AddComponent<RectTransform>();
        view.AddComponent<AspectRatioFitter>();
        scanner.Image = view.AddComponent<RawImage>();
        scanner.Init();
        Harness.Step(0.2f);
        BarcodeScanner.IScanner first = scanner.BarcodeScanner;
        // A second Init replaces the scanner and stops the first scanner's camera.
        scanner.Init();
        Assert.False(first.Camera.IsPlaying);

        BarcodeScanner.IScanner second = scanner.BarcodeScanner;
        Object.Destroy(scanner.gameObject);
        // Destroy takes effect at the end of the frame, so a step is needed before the camera is
        // checked.
        Harness.Step(0.1f);
        Assert.False(second.Camera.IsPlaying);
    }
}

/*
 * Offers two exits after a failed scan: resume the live scanner, or open AddAToyScreen with
 * ScanScreen recorded as the source.
 */
using UI;

public class ScanFailedPrompt : View
{
	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("scan_failed_screen");
	}

	public void TryAgain()
	{
		if (ScanScreen.Instance != null)
		{
			ScanScreen.Instance.ResumeScan();
		}
		else
		{
			UIManager.ShowView<ScanScreen>(ViewLayers.Main);
		}

	}

	public void Search()
	{
		AddAToyViewInfo viewInfo = new AddAToyViewInfo(typeof(ScanScreen));
		UIManager.ShowView<AddAToyScreen>(ViewLayers.Main, viewInfo);
	}
}

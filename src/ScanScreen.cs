using Audio;
using Localization;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScanScreen : View
{
	[SerializeField]
	public AudioItem scanFeedback;

	[SerializeField]
	private RawImage scanTexture;
	[SerializeField]
	private GameObject onboardWrapper;

	[SerializeField]
	private GameObjectRef scannerRef;
	[SerializeField]
	private TextMeshProUGUI infoText;

	[SerializeField]
	private GameObject cameraUnavailablePrompt;

	private ScannerController scanner;

	private static ScanScreen instance = null;
	public static ScanScreen Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
	} 

	public override void Init(IViewInfo info)
	{
		LocalyticsManager.TagScreen("scan_screen");

		MiscWrapper.HasCameraAccess(gameObject.name, "OnPermissionRequest");
	}

	private void OnPermissionRequest(string result)
	{
		bool allowed = bool.Parse(result);

		if (allowed && WebCamTexture.devices.Length > 0)
		{
			GameObject scannerObj = Instantiate(scannerRef.Object);

			scanner = scannerObj.GetComponent<ScannerController>();
			scanner.Image = scanTexture;

			scanner.OnCodeReceived += OnCodeReceived;
			scanner.OnInitialized += OnScannerInitialized;

			scanner.Init();

			if (!Preference.ActiveProfile.HasKey("SCANNER_ONBOARDING"))
			{
				onboardWrapper.SetActive(true);
				scanner.ignoreScans = true;
			}
		}
		else
		{
			cameraUnavailablePrompt.SetActive(true);
		}

		ProcessingModal.IsProcessingRequest = false;
		ProcessingModal.PreventDisplay = true;
	}

	private void OnDestroy()
	{
		DestroyScanner();
		ProcessingModal.PreventDisplay = false;
		instance = null;
	}

	public void DestroyScanner()
	{
		if (scanner != null)
		{
			scanner.StopScanner(()=>
				{
					if (scanner != null)
						Destroy(scanner.gameObject);
				});
		}
	}

	private void OnCodeReceived(string codeType, string code)
	{
		AudioManager.Play(scanFeedback);

		scanner.ignoreScans = true;

		ScanProcessingViewInfo viewInfo = new ScanProcessingViewInfo(code, codeType, OnProductDetailsClosed);
		UIManager.ShowView<ScanProcessingPrompt>(ViewLayers.Prompt, viewInfo);
	}

	public void OnboardDone()
	{
		PreferenceKeysManager.Save("SCANNER_ONBOARDING");

		onboardWrapper.SetActive(false);

		scanner.ignoreScans = false;
	}

	public void ResumeScan()
	{
#if !UNITY_EDITOR
		scanner.BarcodeScanner.Stop();
		scanner.restartTime = Time.realtimeSinceStartup + 1.5F;
		scanner.ignoreScans = false;
#endif
	}

	public void OnProductDetailsClosed(string id)
	{
		scanner.Image = scanTexture;

		ResumeScan();
	}

	public bool ScannerDestroyed()
	{
		return scanner == null;
	}

	public void OnScannerInitialized(string error)
	{
		if (string.IsNullOrEmpty(error))
		{
			cameraUnavailablePrompt.SetActive(false);
		}
		else
		{
			cameraUnavailablePrompt.SetActive(true);
		}
	}

	public void OnCameraUnavailableCloseClicked()
	{
		cameraUnavailablePrompt.SetActive(false);
	}
}

using System;
using System.Collections;
using BarcodeScanner;
using BarcodeScanner.Scanner;
using UnityEngine;
using UnityEngine.UI;

public class ScannerController : MonoBehaviour
{
	[HideInInspector]
	public RawImage Image;

	public IScanner BarcodeScanner = null;
	
	public bool ignoreScans;

	public float restartTime;

	public event ScannerEventHandler OnCodeReceived = null;
	public event ScannerInitializationEventHandler OnInitialized = null;

	public delegate void ScannerEventHandler(string codeType, string code);
	public delegate void ScannerInitializationEventHandler(string error);
	
	private void Awake()
	{
		QualitySettings.vSyncCount = 1;
	}

	public void Init()
	{
		InitScanner();
	}

	private IEnumerator RequestCameraPermission()
	{
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		if (!Application.HasUserAuthorization(UserAuthorization.WebCam) || WebCamTexture.devices.Length == 0)
		{
			// Web Cam access denied or no device found
			if (OnInitialized != null)
				OnInitialized("Web Cam access denied or no device available");
			throw new Exception("This Webcam library can't work without the webcam authorization");
		}
		// Web Cam access granted 
		if (OnInitialized != null)
			OnInitialized(string.Empty);

		InitScanner();
	}

	private void InitScanner()
	{
		// create a scanner, it will automatically play WebCamTexture
		if (BarcodeScanner != null)
			BarcodeScanner.Destroy();
		BarcodeScanner = new Scanner();
		
		BarcodeScanner.Camera.Play();

		// Display the camera texture through a RawImage
		BarcodeScanner.OnReady += (sender, arg) =>
		{
			// Set orientation and texture
			Image.transform.localEulerAngles = BarcodeScanner.Camera.GetEulerAngles();
			Image.transform.localScale = BarcodeScanner.Camera.GetScale();
			Image.texture = BarcodeScanner.Camera.Texture;
			var aspectRatio = ((float) BarcodeScanner.Camera.Width / (float) BarcodeScanner.Camera.Height);
			Image.GetComponent<AspectRatioFitter>().aspectRatio = aspectRatio;
        
			RectTransform rt = Image.GetComponent<RectTransform>();
			rt.sizeDelta = new Vector2(BarcodeScanner.Settings.WebcamRequestedWidth * 2, BarcodeScanner.Settings.WebcamRequestedHeight * 2);
			restartTime = Time.realtimeSinceStartup;
		};
	}
    
	void Update ()
	{
		if (BarcodeScanner != null)
		{
			// Update() is used to ensure the camera is still streaming after the app
			// goes to sleep and wakes up again (e.g. or user quits app for a bit)
			// It must be called at the start of Update in order to process
			// decoded data (otherwise we wait until the next frame)
			BarcodeScanner.Update();
		}

		if (restartTime != 0 && restartTime < Time.realtimeSinceStartup)
		{
			StartScanner();
			restartTime = 0;
		}
	}
	
	private void StartScanner()
	{
		if (BarcodeScanner == null)
		{
			return;
		}
		
		BarcodeScanner.Scan((barCodeType, barCodeValue) => {
			if (ignoreScans && restartTime < Time.realtimeSinceStartup)
				return;

			BarcodeScanner.Stop();
			restartTime = Time.realtimeSinceStartup + 1f;

			if (OnCodeReceived != null)
				OnCodeReceived(barCodeType, barCodeValue);
			
			Handheld.Vibrate();
		});
	}

	public IEnumerator StopScannerAsync(Action callback)
	{
		// Try to stop the camera before loading another scene
        		Image = null;
                if (BarcodeScanner != null)
                {
                    BarcodeScanner.Destroy();
                    BarcodeScanner = null;
                }
        
                yield return new WaitForSeconds(0.1f);
        
                callback();
	}

	public void StopScanner(Action callback)
	{
		StartCoroutine(StopScannerAsync(callback));
	}

	void OnDestroy()
	{
		OnCodeReceived = null;
		OnInitialized = null;
		if (BarcodeScanner != null)
		{
			BarcodeScanner.Destroy();
			BarcodeScanner = null;
		}
	}
}

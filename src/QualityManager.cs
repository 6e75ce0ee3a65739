/*
 * Keeps the active quality category and applies it to Unity's quality settings, using the enum's
 * integer value as the level index. Awake records how many levels exist and applies
 * defaultCategory. Start then initialises the optional selector after the manager is already set
 * up. Later changes go through SetQualityLevel, which raises OnQualityChanged.
 */
using System;
using Inspector;
using UnityEngine;
using UnityEngine.UI;

public class QualityManager : Manager<QualityManager> {

    public enum Device {
        iPad2Gen,
        iPhone4S,
        iPad3Gen,
        iPhone5,
        iPodTouch5Gen,

        iPadMini1Gen,
        iPad4Gen,
        iPhone5C,
        iPhone5S,
        iPadAir1,

        iPadMini2Gen,
        iPhone6,
        iPhone6Plus,
        iPadMini3Gen,
        iPadAir2,

        iPhone6S,
        iPhone6SPlus,
        iPadMini4Gen,
        iPadPro1Gen,

        iPhoneUnknown,
        iPadUnknown,
        iPodTouchUnknown,
        iOSUnknown,

        AndroidS3,
        AndroidS4,
        AndroidS5,
        AndroidS6,
        AndroidS7,
        AndroidUnknown,

        Windows,

        Mac,

        PS4,
        XboxOne,

        DeviceUnknown

    }

    public enum Category {
        Fastest = 0,
        Fast,
        Simple,
        Good,
        Beautiful,
        Fantastic,
    }

    public event Action OnQualityChanged;

    public Category defaultCategory;
    Category currentCategory;

    [CreateDerived]
    public QualitySelector qualitySelector;

    public bool overrideEditorCategory;
    public Category overridedEditorCategory;

    int maxQualityLevel;

    public Category CurrentCategory {
        get { return currentCategory; }
    }

    void Awake() {
        maxQualityLevel = QualitySettings.names.Length;

        currentCategory = defaultCategory;
        QualitySettings.SetQualityLevel((int)currentCategory);
    }

    void Start() {
        if (qualitySelector != null) {
            qualitySelector.Init();
        }
    }
    
    public void SetQualityLevel(Category category) {
        // Ignores categories outside the configured levels and repeated requests, so listeners
        // fire only on a real change. With four levels, Beautiful (4) is rejected.
        if ((int)category >=0 && (int)category < maxQualityLevel && category != currentCategory) {
            currentCategory = category;
            QualitySettings.SetQualityLevel((int)currentCategory);
            if (OnQualityChanged != null) OnQualityChanged();
        }
    }
}

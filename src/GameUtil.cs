using System;
using UnityEngine;
using UnityEngine.UI;

public class GameUtil
{
    public enum ImageFilterMode : int
    {
        Nearest = 0,
        Biliner = 1,
        Average = 2
    }

    public static float DefaultWidth = 1280f;
    public static float DefaultHeight = 720f;
    static float screenIPhoneScale = 1f;

    static float? screenFitScale = null;


    // helper for enum conversion
    public static T ConvertEnum<T>(string pText, T return_default = default(T))
    {
        var vObject = GameUtil.ConvertEnumObjectDefaultNull<T>(pText);
        return vObject == null ? return_default : (T) vObject;
    }

    // helper for enum conversion for easy code change
    public static object ConvertEnumObjectDefaultNull<T>(string pText)
    {
        try
        {
            if(string.IsNullOrEmpty(pText))
            {
                Debug.LogWarningFormat("{0} is conver error (pText is null or Empty)", typeof(T));
                return null;
            }
            return Enum.Parse (typeof(T), pText);
        }
        catch(Exception e)
        {
            Debug.LogWarning(e.Message);
        }

        return null;
    }

    // each value has to be in specific format
    // e.g. 1 => "01", 16 => "10", 255 => "FF"
    public static string colorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    // convert hex into color value
    // Value must be starting "0x" or "#" or number. e.g. 0xFFFFFF, #FFFFFF, FFFFFF
    public static Color hexToColor(string hex)
    {
        byte a = 255;
        if(hex.Contains("0x")) hex = hex.Replace("0x", string.Empty);
        if(hex.Contains("#")) hex = hex.Replace("#", string.Empty);
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        if(hex.Length == 8)
            a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r,g,b,a);
    }

	public static void RestartAppForAOS()
	{
		#if UNITY_EDITOR
		#else
		AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass intentClass        = new AndroidJavaClass("android.content.Intent");
		AndroidJavaClass PendingIntentClass = new AndroidJavaClass("android.app.PendingIntent");
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getBaseContext");
		AndroidJavaObject intent  = context.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getLaunchIntentForPackage", context.Call<string>("getPackageName"));
		AndroidJavaObject appContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
		AndroidJavaObject pIntent    = PendingIntentClass.CallStatic<AndroidJavaObject>("getActivity", appContext, 123456, intent, PendingIntentClass.GetStatic<int>("FLAG_CANCEL_CURRENT"));

		AndroidJavaClass alarmManagerClass = new AndroidJavaClass("android.app.AlarmManager");
		AndroidJavaClass systemClass       = new AndroidJavaClass("java.lang.System");        
		AndroidJavaObject alarmManager     = currentActivity.Call<AndroidJavaObject>("getSystemService", "alarm");

		// 取得目前時間   
		long currentTimeMillis = systemClass.CallStatic<long>("currentTimeMillis") + 100;
		// 0.1秒後重啟
		alarmManager.Call("set", alarmManagerClass.GetStatic<int>("RTC"), currentTimeMillis, pIntent);
		// 重啟
		systemClass.CallStatic("exit", 0);
		#endif     
	}

    public static float ScreenIPhoneScale { get { return screenIPhoneScale; } }

    public static float GetIPhoneHideWidth(bool pIsOnFitScreen) { return GameUtil.DefaultWidth * (1-GameUtil.screenIPhoneScale) * (pIsOnFitScreen == false ? 1.0f : 2.0f - GameUtil.ScreenFitScale); }
    public static bool IsIPhoneX { get { return false; } }

    public static void PopRouletteTicket(int pCurrent, int pPrev)
    {
        if(pPrev >= 0)
        {
            var count = pCurrent - pPrev;
            if(count > 0) UISceneController.Instance.popRouletteTicket.SetData(count);
        }
        GameLib.GameConfiguration.Instance.prevTicket = -1;
    }

    // 화면에 딱 맞도록 축소값 구하기
    public static float ScreenFitScale
    {
        get
        {
            if(screenFitScale.HasValue == true) 
                return screenFitScale.Value;
            
            float min = Mathf.Min(Screen.height, Screen.width);
            float max = Mathf.Max(Screen.height, Screen.width);
            screenFitScale = max > (min / 9.0f) * 16.0f ? min / (GameUtil.DefaultHeight * (max / GameUtil.DefaultWidth)) : 1.0f;

            return screenFitScale.Value;
        }
    }

    public static void ChangeLayersRecursively(GameObject pObj, LayerMask pLayer)
    {
        pObj.layer = (int)pLayer;

        foreach (Transform vTrans in pObj.transform)
            GameUtil.ChangeLayersRecursively(vTrans.gameObject, pLayer);
    }

    // You should add the this property to project: https://stackoverflow.com/questions/44733841/how-to-make-texture2d-readable-via-script/44734135
    //-------------------------------------------------------------------------
    // Source  : Texture2D 자체 
    // FilterMode : Nearest/Biliner/Average 
    // ScaleX : 가로 기준 축소 크기 
    // ScaleY : 세로 기준 축소 크기 (값이 비어있을 경우 ScaleX 값으로 설정)
    //-------------------------------------------------------------------------
    public static Texture2D ResizeTexture(Texture2D pSource, ImageFilterMode pFilterMode, float pScaleX = 192, float? pScaleY = null)
    {
        Color[] pixel = pSource.GetPixels(0);
        Vector2 source = new Vector2(pSource.width, pSource.height);
        float nWidth = pScaleX;
        float nHeight = pScaleY.HasValue ? pScaleY.Value : pScaleX;

        Texture2D nTexture = new Texture2D((int)nWidth, (int)nHeight, TextureFormat.RGB24, false);
        int length = (int)nWidth * (int)nHeight;
        Color[] nPixels = new Color[length];
        Vector2 ratio = new Vector2(source.x / nWidth, source.y / nHeight);
        for (int i = 0; i < length; i++)
        {
            float x = i % nWidth;
            float y = Mathf.Floor(i / nWidth);

            Vector2 point;
            point.x = (x / nWidth) * source.x;
            point.y = (y / nHeight) * source.y;

            if (pFilterMode == ImageFilterMode.Nearest)
            {
                point.x = Mathf.Min(Mathf.Round(point.x), source.x - 1);
                point.y = Mathf.Min(Mathf.Round(point.y), source.y - 1);
                int nearestPixel = (int)(point.y * source.x + point.x);
                nPixels[i] = pixel[nearestPixel];
            }
            else if (pFilterMode == ImageFilterMode.Biliner)
            {
                float xRatio = point.x - Mathf.Floor(point.x);
                float yRatio = point.y - Mathf.Floor(point.y);

                int topLeft = (int)(Mathf.Floor(point.y) * source.x + Mathf.Floor(point.x));
                int topRight = (int)(Mathf.Floor(point.y) * source.x + Mathf.Min(Mathf.Ceil(point.x), source.x - 1));
                int bottomLeft = (int)(Mathf.Min(Mathf.Ceil(point.y), source.y - 1) * source.x + Mathf.Floor(point.x));
                int bottomRight = (int)(Mathf.Min(Mathf.Ceil(point.y), source.y - 1) * source.x + Mathf.Min(Mathf.Ceil(point.x), source.x - 1));

                nPixels[i] = Color.Lerp(Color.Lerp(pixel[topLeft], pixel[topRight], xRatio), Color.Lerp(pixel[bottomLeft], pixel[bottomRight], xRatio), yRatio);
            }
            else if (pFilterMode == ImageFilterMode.Average)
            {
                int xFrom = (int)Mathf.Max(Mathf.Floor(point.x - ratio.x * 0.5f), 0);
                int xTo = (int)Mathf.Min(Mathf.Ceil(point.x + ratio.x * 0.5f), source.x);
                int yFrom = (int)Mathf.Max(Mathf.Floor(point.y - ratio.y * 0.5f), 0);
                int yTo = (int)Mathf.Min(Mathf.Ceil(point.y + ratio.y * 0.5f), source.y);
                Color col = new Color();
                float pixelCount = 0;
                for (int tBlockY = yFrom; tBlockY < yTo; tBlockY++)
                {
                    for (int tBlockX = xFrom; tBlockX < xTo; tBlockX++)
                    {
                        col += pixel[(int)(tBlockY * source.x + tBlockX)];
                        pixelCount++;
                    }
                }

                nPixels[i] = col / pixelCount;
            }
        }
        
        nTexture.SetPixels(nPixels);
        nTexture.Apply();
        return nTexture;
    }
}

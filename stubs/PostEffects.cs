// A plain stand-in of the ad service, not the service itself: it keeps whether a banner is loaded
// and shown and whether a full-screen ad is loaded, logs each change and shows no real ad.
using UnityEngine;

public class PostEffects : MonoBehaviour
{
    public static PostEffects instance;
    public bool bannerLoaded;
    public bool bannerShown;
    public bool adLoaded;
    public int adsShown;

    private void Awake()
    {
        instance = this;
    }

    public void RequestBanner(bool show)
    {
        bannerLoaded = true;
        Debug.Log("Ads: banner loaded");
        if (show)
        {
            ShowBanner();
        }
    }

    public void ShowBanner()
    {
        bannerShown = bannerLoaded;
        Debug.Log(bannerShown ? "Ads: banner shown" : "Ads: no banner loaded");
    }

    public void HideBanner()
    {
        bannerShown = false;
        Debug.Log("Ads: banner hidden");
    }

    public void RequestAD(bool show)
    {
        adLoaded = true;
        Debug.Log("Ads: full-screen ad loaded");
        if (show)
        {
            ShowAD();
        }
    }

    public void ShowAD()
    {
        if (adLoaded)
        {
            // A shown ad is used up: the next one must be requested.
            adLoaded = false;
            adsShown++;
            Debug.Log("Ads: full-screen ad shown");
        }
        else
        {
            Debug.Log("Ads: no full-screen ad loaded");
        }
    }
}

/*
 * Measures round-trip latency to a server by sending a chosen number of POST requests one after
 * another and timing each in milliseconds. Awake sets BestHTTP timeouts and wires the dropdown,
 * slider and start button. The button starts either the BestHTTP or the WWW coroutine, depending
 * on the toggle. Each coroutine holds the shared m_IsStart flag for the whole run, stops at the
 * first failure, restores the UI, and then shows either count, minimum, maximum and average or the
 * last error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class HttpTest : MonoBehaviour
{
    public Text countText;
    public Text logText;
    public Text processingText;
    public GameObject processingIcon;
    public Slider countSlider;
    public Button startButton;

    public Dropdown dropdown;
    /// <summary>
    /// Overwritten by the dropdown text whenever the selection changes, so this default is only the
    /// target until the first change.
    /// </summary>
    // The game server this build talks to (GAME_SERVER_URL), not a fixed address.
    public string url = Caltador.Constants.HTTP_API_INITSTUB;
    public Toggle toggle;

    /// <summary>
    /// Stays true for the whole run. OnStartButtonClicked returns early while it is set, so only
    /// one measuring coroutine runs at a time.
    /// </summary>
    bool m_IsStart = false;

    void Awake()
    {
        // These timeouts are set on BestHTTP's manager, so they govern the requests made in
        // StartBestHttp.
        BestHTTP.HTTPManager.Setup();
        BestHTTP.HTTPManager.ConnectTimeout = System.TimeSpan.FromSeconds(20);
        BestHTTP.HTTPManager.RequestTimeout = System.TimeSpan.FromSeconds(20);

        dropdown.onValueChanged.AddListener(OnValueChanged);

        countSlider.onValueChanged.AddListener(OnCountSliderChanged);
        // Called once directly so the count label shows the slider's starting value before any
        // change event fires.
        OnCountSliderChanged(countSlider.value);
        startButton.onClick.AddListener(OnStartButtonClicked);
        logText.gameObject.SetActive(true);
        processingIcon.SetActive(false);
    }

    void OnValueChanged(int sel)
    {
        // The selected option's display text is used as the request URL.
        url = dropdown.options[sel].text;
    }

    public void OnStartButtonClicked()
    {
        if (m_IsStart == true)
        {
            return;
        }

        startButton.gameObject.SetActive(false);
        // Toggle on runs the BestHTTP path and toggle off runs the WWW path. Coroutines are
        // started by name string, so these strings must match the method names.
        if (toggle.isOn == true)
            StartCoroutine("StartBestHttp");
        else
            StartCoroutine("StartWWWRequest");
    }

    void OnCountSliderChanged(float count)
    {
        countText.text = "Count : " + count.ToString();
    }

    void Success(int totalCount, int minMs, int maxMs, float averMs)
    {
        logText.text = string.Format("count : {0}\n\nmin ms : {1}\nmax ms : {2}\n\naverage ms : {3}", totalCount, minMs, maxMs, averMs);
    }

    void Failed(string error)
    {
        logText.text = error;
    }

    private IEnumerator StartWWWRequest()
    {
        m_IsStart = true;
        logText.gameObject.SetActive(false);
        processingIcon.SetActive(true);


        // The slider value is truncated to an int and fixed for the run.
        int targetCount = (int)countSlider.value;
        int currentCount = targetCount;
        // Starting at int.MaxValue lets the first measured time always replace it.
        long minMs = int.MaxValue;
        long maxMs = 0;
        long totalMs = 0;
        string errorMsg = string.Empty;

        while (currentCount > 0)
        {
            // Shows the 1-based index of the request in flight. For example, with a target of 10
            // and 7 still to send, it reads "4 / 10".
            processingText.text = $"Processing... ( {targetCount - currentCount + 1} / {targetCount} )";
            // The start time is taken before the form is built, so building the body counts in the
            // measured time.
            long t = TimeUtil.CurrentMilliSecond();


            WWWForm formData = new WWWForm();
            // Joins the current milliseconds with a random number so every request body differs.
            formData.AddField("test", TimeUtil.CurrentMilliSecond().ToString() + Random.Range(0, 9999999).ToString());
            WWW www = new WWW(url, formData);

            yield return www;

            // The yield resumes only when the request is done, so this covers waiting for the
            // whole response.
            t = TimeUtil.CurrentMilliSecond() - t;
            if (t < minMs)
            {
                minMs = t;
            }
            if (t > maxMs)
            {
                maxMs = t;
            }
            totalMs += t;

            bool sendSuccess = false;

            if (www.error != null)
            {
                errorMsg = www.error;
            }
            else
            {
                sendSuccess = true;
            }

            if (sendSuccess == true)
            {
                currentCount--;
            }
            else
            {
                // Any error ends the loop at once, which leaves currentCount above zero so the run
                // reports the error instead of statistics.
                break;
            }
        }


        logText.gameObject.SetActive(true);
        processingIcon.SetActive(false);
        startButton.gameObject.SetActive(true);
        m_IsStart = false;

        // Statistics appear only when every request succeeded. The average is the total over the
        // target count; for example, 100, 120 and 140 ms give 120.
        if (currentCount == 0)
        {
            Success(targetCount, (int)minMs, (int)maxMs, (float)totalMs / targetCount);
        }
        else
        {
            Failed(errorMsg);
        }
    }


    private IEnumerator StartWebRequest()
    {
        m_IsStart = true;
        logText.gameObject.SetActive(false);
        processingIcon.SetActive(true);


        int targetCount = (int)countSlider.value;
        int currentCount = targetCount;
        long minMs = int.MaxValue;
        long maxMs = 0;
        long totalMs = 0;
        string errorMsg = string.Empty;

        while (currentCount > 0)
        {
            processingText.text = $"Processing... ( {targetCount - currentCount + 1} / {targetCount} )";
            long t = TimeUtil.CurrentMilliSecond();


            List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
            formData.Add(new MultipartFormDataSection($"test={Random.Range(0, 9999999).ToString()}"));

            var www = UnityWebRequest.Post(url, formData);
            www.SetRequestHeader("Content-Type", "application/json");
            yield return www.SendWebRequest();

            t = TimeUtil.CurrentMilliSecond() - t;
            if (t < minMs)
            {
                minMs = t;
            }
            if (t > maxMs)
            {
                maxMs = t;
            }
            totalMs += t;

            bool sendSuccess = false;

            // Both network failures and HTTP error statuses count as failures here.
            if (www.isNetworkError || www.isHttpError)
            {
                errorMsg = www.error;
            }
            else
            {
                sendSuccess = true;
            }

            if (sendSuccess == true)
            {
                currentCount--;
            }
            else
            {
                break;
            }
        }


        logText.gameObject.SetActive(true);
        processingIcon.SetActive(false);
        startButton.gameObject.SetActive(true);
        m_IsStart = false;

        if (currentCount == 0)
        {
            Success(targetCount, (int)minMs, (int)maxMs, (float)totalMs / targetCount);
        }
        else
        {
            Failed(errorMsg);
        }
    }

    private IEnumerator StartBestHttp()
    {
        m_IsStart = true;
        logText.gameObject.SetActive(false);
        processingIcon.SetActive(true);


        int targetCount = (int)countSlider.value;
        int currentCount = targetCount;
        long minMs = int.MaxValue;
        long maxMs = 0;
        long totalMs = 0;
        string errorMsg = string.Empty;

        // The URL is parsed once, before the loop. A dropdown change during a run therefore does
        // not move this run's target, whereas the other paths read url anew for each request.
        System.Uri uri = new System.Uri(url);

        while (currentCount > 0)
        {
            processingText.text = $"Processing... ( {targetCount - currentCount + 1} / {targetCount} )";
            long t = TimeUtil.CurrentMilliSecond();

            BestHTTP.HTTPRequest httpReq = new BestHTTP.HTTPRequest(uri, BestHTTP.HTTPMethods.Post);
            httpReq.AddField("test", TimeUtil.CurrentMilliSecond().ToString() + Random.Range(0, 9999999).ToString());
            httpReq.Send();
            // Yielding the request object suspends the coroutine until BestHTTP has finished with
            // it.
            yield return httpReq;



            t = TimeUtil.CurrentMilliSecond() - t;
            if (t < minMs)
            {
                minMs = t;
            }
            if (t > maxMs)
            {
                maxMs = t;
            }
            totalMs += t;

            bool sendSuccess = false;


            // Any state other than Finished ends the run, and that state's name becomes the error
            // message. A Finished request counts as success whatever its status code.
            switch (httpReq.State)
            {
                case BestHTTP.HTTPRequestStates.Finished:
                    sendSuccess = true;
                    break;
                default:
                    errorMsg = httpReq.State.ToString();
                    break;
            }


            // Disposed before branching, so the request is released on both the success and the
            // failure path.
            httpReq.Dispose();
            if (sendSuccess == true)
            {
                currentCount--;
            }
            else
            {
                break;
            }
        }


        logText.gameObject.SetActive(true);
        processingIcon.SetActive(false);
        startButton.gameObject.SetActive(true);
        m_IsStart = false;

        if (currentCount == 0)
        {
            Success(targetCount, (int)minMs, (int)maxMs, (float)totalMs / targetCount);
        }
        else
        {
            Failed(errorMsg);
        }
    }
}

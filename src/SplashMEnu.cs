/*
 * Picks which scene the play button loads and what the prompt text says, based on a level-select
 * slider, and also handles quitting, opening a web page and a delayed celebration effect. Start
 * caches the Msg text object before SliderSwap runs, because SliderSwap writes into it, and
 * EnterGame then loads whatever transitionName the last swap left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashMEnu : MonoBehaviour
{
    private GameObject msg;
    public bool ShouldCelebrate = false;
    public string transitionName = "02Level0";
    public GameObject effect;

    // Use this for initialization
    void Start()
    {
        msg = GameObject.Find("Msg");
        if (GameObject.Find("LevelSelect") != null)
            SliderSwap();

        if (ShouldCelebrate)
            Invoke("Celebration", 0.5f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SeeMore()
    {
        Application.OpenURL("http://www.studio.example/");
    }

    public void Celebration()
    {
        // The effect spawns at the world position of the Celebration UI element, with no rotation.
        Instantiate(effect, GameObject.Find("Celebration").GetComponent<RectTransform>().position, Quaternion.identity);
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void EnterGame()
    {
        SceneManager.LoadScene(transitionName, LoadSceneMode.Single);
    }

    public void SliderSwap()
    {
        // The slider value is rounded up, so 0.2 selects case 1 and 3.2 falls through to the
        // credits default.
        int slid = Mathf.CeilToInt(GameObject.Find("LevelSelect").GetComponent<Slider>().value);
        switch (slid)
        {
            case 0:
                transitionName = "02Level0";
                msg.GetComponent<Text>().text = "Click To Play";
                break;
            case 1:
                transitionName = "LevelScore";
                msg.GetComponent<Text>().text = "Click For Free Play";
                break;
            case 2:
                transitionName = "LevelTime";
                msg.GetComponent<Text>().text = "Click For Timed Play";
                break;
            case 3:
                msg.GetComponent<Text>().text = "Click For Random Play";
                // Two separate draws give the first scene a 50% chance and each of the other two
                // scenes 25%.
                if (Random.value < 0.5f)
                    transitionName = "02Level0";
                else if(Random.value < 0.5f)
                    transitionName = "LevelScore";
                else
                    transitionName = "LevelTime";
                break;
            default:
                transitionName = "LevelCredits";
				msg.GetComponent<Text>().text = "Credits";
                break;
        }
    }

}

/*
 * One row of the trophy table. SetValue fills the text fields and tints the background by rank
 * from tuning. SetLocalPlayer toggles a pulsing highlight and widens the background to the left
 * for the local player's row.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_TrophyTable_Player_Item : MonoBehaviour{

	[SerializeField]
	private TextMeshProUGUI Rank;
	[SerializeField]
	private TextMeshProUGUI Name;
	[SerializeField]
	private TextMeshProUGUI GamesPlayed;
	[SerializeField]
	private TextMeshProUGUI WDL;
	[SerializeField]
	private TextMeshProUGUI GD;
	[SerializeField]
	private TextMeshProUGUI Points;

	[SerializeField]
	private GameObject PlayerHighlite;
	[SerializeField]
	private GameObject Background;

	[SerializeField]
	private Color PulseColor;
	private Color StartColor;

	private float animTime = 0.0f;
	private bool reverse = false;

	// Use this for initialization
	void Start(){
		// Captured once as the low end of the pulse; after this the highlight's Image colour is
		// overwritten every frame.
		StartColor = PlayerHighlite.GetComponent<Image>().color;
	}

	// Update is called once per frame
	void Update(){
		if(PlayerHighlite.activeSelf){
			// animTime ping-pongs between 0 and 1, turning once it passes either end, so a full
			// pulse takes about two seconds.
			animTime += reverse ? -Time.deltaTime : Time.deltaTime;
			if(animTime <= 0.0f){
				reverse = false;
			}
			else if(animTime >= 1.0f ){
				reverse = true;
			}
			PlayerHighlite.GetComponent<Image>().color = Color.Lerp(StartColor, PulseColor, animTime);
		}

	}

	public bool SetValue(int rank, string name, string gamesPlayed, string wdl, string gd, string points)
	{
		// Compared against the current texts before they are overwritten, so the return value says
		// whether anything visible changed.
		bool isDifferent = CheckForChange(rank.ToString(), name, gamesPlayed, wdl, gd, points);

		// A colour set for this exact rank wins, and key 0 acts as the default. With neither, the
		// gradient is left as it was.
		if(dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.dailytrophy.Setup.TableRankColors.ContainsKey(rank)){
			var colors = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.dailytrophy.Setup.TableRankColors[rank];
			var max = new Color(colors.percentR(), colors.percentG(), colors.percentB());
			// The gradient's other end is the rank colour raised by 0.2 per channel, e.g.
			// 0.5,0.3,0.1 becomes 0.7,0.5,0.3.
			var min = new Color(max.r + 0.2f, max.g + 0.2f, max.b + 0.2f);

			var gradient = Background.GetComponent<GradientImageVertexEffect>();
			gradient.SetColours(min, max);
		}else if(dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.dailytrophy.Setup.TableRankColors.ContainsKey(0)){
			//Set if ElseDefaultColor is set.
			var colors = dalnevex.soccer.Manager<dalnevex.soccer.GameStateManager>.Instance.tuning.dailytrophy.Setup.TableRankColors[0];
			var max = new Color(colors.percentR(), colors.percentG(), colors.percentB());
			var min = new Color(max.r + 0.2f, max.g + 0.2f, max.b + 0.2f);

			var gradient = Background.GetComponent<GradientImageVertexEffect>();
			gradient.SetColours(min, max);
		}

		Rank.text = rank.ToString();
		Name.text = name;
		GamesPlayed.text = gamesPlayed;
		WDL.text = wdl;
		GD.text = gd;
		Points.text = points;

		Rank.enableCulling = true;
		Name.enableCulling = true;
		GamesPlayed.enableCulling = true;
		WDL.enableCulling = true;
		GD.enableCulling = true;
		Points.enableCulling = true;

		return isDifferent;
	}

	public bool CheckForChange(string rank, string name, string gamesPlayed, string wdl, string gd, string points)
	{
		return Rank.text != rank
			|| Name.text != name
				|| GamesPlayed.text != gamesPlayed
				|| WDL.text != wdl
				|| GD.text != gd
				|| Points.text != points;
	}

	public void SetLocalPlayer(bool local)
	{
		PlayerHighlite.SetActive(local);
		UpdateSize();
	}
	public void UpdateSize(){
		// When highlighted, the background starts 80 units left of the row and grows by 80,
		// keeping its right edge: a 600-wide row gives an inset of -80 and a size of 680.
		Background.RectTransform().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, PlayerHighlite.activeSelf ? -80 : 0, PlayerHighlite.activeSelf ? gameObject.RectTransform().rect.width + 80f : gameObject.RectTransform().rect.width);
	}
}

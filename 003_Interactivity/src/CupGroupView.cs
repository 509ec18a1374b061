/*
 * Fills a cup group panel with its title, description and background sprite, then builds one cup
 * view per CupData. Each cup view is set up from its data and placed into the grid slot given by
 * its trophy's SlotIndex. Cup selections bubble up as a pair of group key and cup key. Clear
 * unloads the sprite that Setup loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CupGroupView : MonoBehaviour {
	
	public delegate void CupGroupCupSelectedHandler(String groupKey, String cupKey);
	public event CupGroupCupSelectedHandler OnCupSelected;
	
	[SerializeField]
	private TextMeshProUGUI Name;
	[SerializeField]
	private TextMeshProUGUI Desc;
	[SerializeField]
	private Image FlagImage;
	[SerializeField]
	private GameObject[] CupGridSlots;
	[SerializeField]
	private GameObject CupGroupCupPrefab;

	private CupGroupData _ViewModel;
	private CupData[] _CupsData;

	//--------- PUBLICs ---------

	public void Setup(CupGroupData viewModel, CupData[] cupsData) {
		_ViewModel = viewModel;
		
		if(Name != null) {
			Name.text = _ViewModel.Data.Title;
		}
		
		if(Desc != null) {
			Desc.text = _ViewModel.Data.Desc;
		}
		
		if(FlagImage != null) {
			string imageName = _ViewModel.Data.BackgroundImage;
			// For example, image name "Gold" becomes "dortelor/cupsart/Gold". With an empty name
			// nothing is loaded, and the assert fires unless a sprite was already assigned.
			string imagePath = string.IsNullOrEmpty(imageName) ? string.Empty : string.Format("dortelor/cupsart/{0}", imageName);
			if(!string.IsNullOrEmpty(imagePath)) {
				FlagImage.sprite = Resources.Load<Sprite>(imagePath);
			}
			
			Debug.Assert(FlagImage.sprite != null, "Could not load sprite: " + imagePath);
		}
		
		GameObject[] cups = GameObjectFactory.Duplicate(CupGroupCupPrefab, cupsData.Length);
		for(int i = 0; i < cupsData.Length; ++i) {
			GameObject cup = cups[i];
			CupGroupCupView cupView = cup.GetComponent<CupGroupCupView>();
			cupView.Setup(cupsData[i]);
			cupView.OnCupSelected += OnCupGroupCupSelected;
			
			int gridIndex = cupsData[i].Data.TrophyInfo.SlotIndex;
			// An index at or past the slot count, e.g. SlotIndex 3 with three slots, leaves that
			// cup where it was created instead of moving it into a slot.
			if(gridIndex < CupGridSlots.Length) {
				cup.transform.SetParent(CupGridSlots[gridIndex].transform, false);
			}
		}		
	}
	
	public void OnCupGroupCupSelected(String cupKey) {
		if(OnCupSelected != null) {
			OnCupSelected(_ViewModel.Key, cupKey);
		}
	}
	
	public void Clear() {
		if(FlagImage.sprite != null) {
			Resources.UnloadAsset(FlagImage.sprite);
		}
	}
}

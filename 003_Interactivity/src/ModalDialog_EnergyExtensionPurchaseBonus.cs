using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog about the energy extension purchase bonus: the bonus amounts cycle in its text, and
/// either an Ok button or a proceed/cancel pair is shown. Every button closes the dialog.
/// </summary>
public class ModalDialog_EnergyExtensionPurchaseBonus : UI_Custom_Modal_Dialog
{
	public class Config
	{
		public enum ButtonLayout
		{
			Ok,
			Confirmation
		}

		public ZendaTro.PurchaseBonus purchaseBonus;
		public EnergyExtensionPurchaseBonus bonusInfo;
		public ButtonLayout buttonLayout;
		/// <summary>
		/// Runs when the proceed button of the Confirmation layout is pressed.
		/// </summary>
		public Action OnButtonProceed;
	}

	[SerializeField] private EnergyPurchaseBonusText BonusText;
	[SerializeField] private GameObject OkButtonLayout;
	[SerializeField] private GameObject ConfirmationButtonLayout;
	[SerializeField] private Button ProceedButton;

	private Config _config;

	public void Setup(Config config)
	{
		_config = config;

		if (BonusText != null && config.bonusInfo != null)
		{
			BonusText.Setup(config.bonusInfo.sortedAmounts.ToArray());
		}

		bool confirmation = config.buttonLayout == Config.ButtonLayout.Confirmation;
		OkButtonLayout.SetActive(!confirmation);
		ConfirmationButtonLayout.SetActive(confirmation);

		if (confirmation)
		{
			ProceedButton.onClick.AddListener(OnProceed);
		}
	}

	private void OnProceed()
	{
		if (_config.OnButtonProceed != null)
		{
			_config.OnButtonProceed();
		}
	}
}

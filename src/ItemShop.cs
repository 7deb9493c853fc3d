/*
 * Shop slot for one ship component. Init stores the component, shows its preview sprite and name
 * tooltip, and sets the displayed amount. Clicking the button asks ShipCreator to show that
 * component's info, so Init must run before the first click.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemShop : MonoBehaviour
{

    [SerializeField] private GameObject m_AmountPanel;
    [SerializeField] private TMP_Text m_AmountText;
    [SerializeField] private Image m_ItemImage;

    private Tooltipable m_Tooltipable;

    private ShipComponentBase m_ComponentReference;

    private Button m_Button;

    private int m_CurrentAmount;

    public int CurrentAmount => m_CurrentAmount;

    public ShipComponentBase ComponentReference => m_ComponentReference;

    private void Awake()
    {
        m_Tooltipable = GetComponent<Tooltipable>();
        m_Button = GetComponent<Button>();
        // The lambda reads m_ComponentReference at click time, so a later Init changes what the
        // button selects.
        m_Button.onClick.AddListener(() =>
        {
            ShipCreator.Instance.SelectComponentInfo(m_ComponentReference.ShipComponentData);
        });
    }

    public void Init(ShipComponentBase scb, int amount)
    {
        m_ComponentReference = scb;
        m_ItemImage.sprite = scb.ShipComponentData.previewSprite;
        m_Tooltipable.SetInfoText(scb.ShipComponentData.Name);

        SetAmount(amount);
    }

    public void SetAmount(int amount)
    {
        m_CurrentAmount = amount;
        // The panel shows for zero and positive amounts and hides for negatives. For example, -1
        // hides it while the text still holds "-1".
        m_AmountPanel.SetActive(amount >= 0);
        m_AmountText.text = amount.ToString();
    }
}

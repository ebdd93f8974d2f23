/*
 * A confirmation popup with a title, a text and an optional price: callers set its labels and
 * choose whether the money sprite and money button show, then hook Validate and Refuse. Its two
 * buttons play a click sound and call those actions. Bump either plays a scale bump or sets the
 * scale straight back to one.
 */
using UnityEngine;

public class ShopValidationWindow : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel TextLabel;
    public UILabel MoneyLabel;
    public GameObject MoneySprite;
    public GameObject MoneyButton;

    public System.Action Validate;
    public System.Action Refuse;

    // Translation keys: the labels show their translation
    public void ChangeText(string title, string text)
    {
        TitleLabel.text = title;
        TextLabel.text = text;
    }

    public void SetMoneySprite(bool enable)
    {
        MoneySprite.SetActive(enable);
    }

    public void SetMoneyButton(bool enable)
    {
        MoneyButton.SetActive(enable);
    }

    public void SetMoneyLabel(string text)
    {
        MoneyLabel.text = text;
    }

    public void Bump(bool bump)
    {
        if (bump)
            GenericTool.TweenScaleBump(gameObject, Vector3.one, 0.2f, 1.2f, 0.9f);
        else
            transform.localScale = Vector3.one;
    }

    /// <summary>
    /// When Validate is unset, only the click sound plays.
    /// </summary>
    public void OnValidate()
    {
        AudioController.Play("Gui_Click_Gen");
        if (Validate != null)
            Validate();
    }

    public void OnRefuse()
    {
        AudioController.Play("Gui_Click_Gen");
        if (Refuse != null)
            Refuse();
    }
}

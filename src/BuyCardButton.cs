/*
 * Handles the buy button of one collection card. A click bumps the button and starts a coroutine
 * that waits 0.3 s. For item "13", when the player already holds two gatling cards, the parent
 * CollectionRoot shows its gatling popup instead of a purchase. Otherwise the shop flow starts
 * only if ItemParent confirms the player can pay. SetButtonState shows or hides the buy sprites
 * and refreshes their label from the board.
 */
using System.Collections;
using UnityEngine;

public class BuyCardButton : MonoBehaviour 
{
    #region PliublicAttributes

    public CollectionBoard ItemParent;
    public GameObject BuySprites;
    public GameObject Feedback;
    public UISprite SpritePrism;

    #endregion

    #region Attributes

    private bool m_completed;

    #endregion
    #region PliublicMethod

    public void ButtonClic()
    {
        GenericTool.TweenBumpBounce(gameObject, 0.15f, 1f, 0.9f);
        StartCoroutine(ClicBuyCoroutine());
    }

    #endregion

    #region CoroutineMethods

    IEnumerator ClicBuyCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        // The gatling check runs first and ends the coroutine, so the money check and PlayShop are
        // skipped for that case.
        if(ItemParent.Item.ID == "13" && GameTools.Player != null && GameTools.Player.Collection.GetGatlingCardCount() == 2)
        {
            GetComponentInParent<CollectionRoot>().SimulateGatlingPopup(ItemParent);
            yield break;
        }
        if (ItemParent.CheckMoneyAmong())
            GetComponentInParent<CollectionRoot>().PlayShop(ItemParent);
    }

    IEnumerator ClicEquipCoroutine()
    {
        yield return new WaitForSeconds(0.3f);
        ItemParent.ClicEquipButton();
        SetButtonState(true);
    }

    #endregion

    /// <summary>
    /// m_completed must be set before GetButtonText runs, because the label text comes from
    /// ItemParent using that flag; when Complete is true the buy sprites are hidden and the label
    /// is left unchanged.
    /// </summary>
    public void SetButtonState(bool Complete)
    {
        m_completed = Complete;
        BuySprites.SetActive(!Complete);

        if (!Complete && BuySprites.GetComponentInChildren<UILabel>() != null)
        {
            BuySprites.GetComponentInChildren<UILabel>().text = GetButtonText();
        }

        m_completed = Complete;
    }

    public string GetButtonText()
    {
        return ItemParent.GetButtonText(m_completed);

    }

}

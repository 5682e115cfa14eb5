/*
 * Draws the player's health as hearts, each standing for two HP. Every frame it checks whether max
 * health has changed, and if so it rebuilds the heart images as children of this transform. Then
 * it sets each heart to full, half or empty from the current health.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_HP : MonoBehaviour
{
    public Sprite spriteHPFull, spriteHPHalf, spriteHPEmpty;
    public GameObject hpImg;

    private Image[] imgs;
    /// <summary>
    /// Starts at -1 so the hearts are built on the first frame that has a player.
    /// </summary>
    private int _currentMaxHP = -1;

    private void Update()
    {
        if (GameHandler.instance.playerLiving == null)
        {
            Debug.Log("Player is kill :(  HP can not refresh");
            return;
        }

        int maxHP = GameHandler.instance.playerLiving.maxHealth;
        int curHP = GameHandler.instance.playerLiving.health;

        int timeout = 0;
        if (_currentMaxHP != GameHandler.instance.playerLiving.maxHealth)
        {
            // DestroyImmediate lowers childCount at once, which lets the loop end. The timeout
            // caps it at 100 removals.
            while (transform.childCount > 0 && timeout < 100)
            {
                timeout++;
                DestroyImmediate(transform.GetChild(0).gameObject);
                print("refreshed hp");
            }

            _currentMaxHP = GameHandler.instance.playerLiving.maxHealth;
            imgs = new Image[maxHP];

            // One heart per two HP, rounded up. For example, a max health of 6 gives i = 0, 2, 4,
            // so three hearts, and 5 gives three as well.
            for (int i = 0; i < maxHP; i+=2)
            {
                GameObject hearth = Instantiate(hpImg, transform, true);
                imgs[i / 2] = hearth.GetComponent<Image>();
                hearth.transform.SetParent(transform);
                hearth.transform.localRotation = Quaternion.identity;
                hearth.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                hearth.transform.localScale = Vector3.one;
            }
        }

        // Even i sets heart i/2 to full or empty, and the odd i that equals curHP then turns that
        // heart half. For example, with curHP 3 and maxHP 6 the hearts are full, half, empty.
        for (int i = 0; i < maxHP; i++)
        {
            if (i % 2 == 0)
            {
                if (curHP > i)
                {
                    imgs[i / 2].sprite = spriteHPFull;
                }
                else
                {
                    imgs[i / 2].sprite = spriteHPEmpty;
                }
            }
            else
            {
                if (i == curHP)
                {
                    imgs[i / 2].sprite = spriteHPHalf;
                }
            }
        }
    }
}

/*
 * A living entity with no behaviour beyond LivingBase.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShopKeeper : LivingBase
{

}

/*
 * Serializable record for one in-app purchase item: store identifier, whether it is consumable,
 * price text, name and description.
 */
using UnityEngine;

[System.Serializable]
public class InAppItem
{
    public string sku;
    public bool consumable;
    public string price;
    public string name;
    public string description;

    /// <summary>
    /// Starts true on each new instance, so the reset block in either constructor runs once and
    /// sets the strings to empty before any other assignment.
    /// </summary>
    bool __firstTime = true;

    public InAppItem()
    {
        if (!__firstTime) return;
        sku = string.Empty;
        price = string.Empty;
        name = string.Empty;
        description = string.Empty;
        __firstTime = false;
    }

    public InAppItem(string _sku, bool _consumable, string _price, string _name, string _description)
    {
        if (__firstTime)
        {
            sku = string.Empty;
            price = string.Empty;
            name = string.Empty;
            description = string.Empty;
            __firstTime = false;
        }

        sku = _sku;
        consumable = _consumable;
        price = _price;
        name = _name;
        description = _description;

        //  let's check if price contains '/'... 
        //
        int i = price.IndexOf("/");
        // Keeps only the text before the first '/', so "0.99/month" becomes "0.99"; a price with
        // no '/' is unchanged.
        if (i >= 0) price = price.Substring(0, i);

    }
}

using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Utility used to assing a single key to multiple values of the same type as if it
/// was a liked list.
/// </summary>
public class LinkedPlayerPrefs
{
    private enum Type
    {
        STRING,
        INT,
        BOOL
    }

    /// <summary>String formating constant</summary>
    private const string DNUMBER = "D3";
    /// <summary>Max number of element supported per key</summary>
    public const int MAXELEMENTS = 10;

    /// <summary>Get the string values linked to a key</summary>
    /// <param name="key">The key of the values to look up for</param>
    /// <returns>List of strings</returns>
    public static List<string> GetString(string key)
    {
        // Create an empty list
        List<string> retVal = new List<string>();

        // For the max number of elements
        for (int i = 0; i < MAXELEMENTS; i++)
        {
            // Get element key
            string elementKey = key + "_" + i.ToString(DNUMBER);

            // Check if the element exist
            if (!PlayerPrefs.HasKey(elementKey))
            {
                // Log the error, that the key dosen't exist
                if (i > 0) break;
                // Elements live under key_000 to key_009 (D3 format), and reading stops at the
                // first missing index, so a gap hides later elements. A key with no elements logs
                // this and returns an empty list.
                Debug.LogWarning("LinkedPlayerPrefs: key(" + key + ") don't have elements;");
                break;
            }

            // Add to the array
            retVal.Add(PlayerPrefs.GetString(elementKey));
        }

        // Return array with strings
        return retVal;
    }

    /// <summary>Adds a new string value to a key linked list of values</summary>
    /// <param name="key">The key of the linked list</param>
    /// <param name="value">The string new value.</param>
    public static void AddString(string key, string value)
    {
        // Control var
        bool added = false;

        // Do for all the element count
        for (int i = 0; i < MAXELEMENTS; i++)
        {
            // Get element key
            string elementKey = key + "_" + i.ToString(DNUMBER);

            // Check if the element are empty
            if (!PlayerPrefs.HasKey(elementKey))
            {
                // The first free slot is filled, so after a gap a new value lands in the gap, not
                // at the end.
                PlayerPrefs.SetString(elementKey, value);
                added = true;
                break;
            }
        }

        // All 10 slots are used: ReplaceLastString drops element 0 and appends the value.
        if (added) return;

        // If there's no empty space for more element move all to bottom
        ReplaceLastString(key, value);
    }

    /// <summary>Deletes all elements from a linked array</summary>
    /// <param name="key">linked list key to delete</param>
    public static void DeleteKey(string key)
    {
        // Every slot is deleted, whether or not there are gaps.
        for (int i = 0; i < MAXELEMENTS; i++)
            PlayerPrefs.DeleteKey(key + "_" + i.ToString(DNUMBER));
    }

    /// <summary>
    /// Replaces the las element razing al elements up and adding a new value to
    /// the last element position
    /// </summary>
    /// <param name="key">The key of the linked list</param>
    /// <param name="value">The value to put in the last list element</param>
    private static void ReplaceLastString(string key, string value)
    {
        // Do for all the elements
        for (int i = 0; i < MAXELEMENTS - 1; i++)
        {
            // Slot i takes the value of slot i+1 for i from 0 to 8, then slot 9 gets the new
            // value; [a..j] plus k becomes [b..j, k].
            string elementKey = key + "_" + i.ToString(DNUMBER);
            string elementKeyNext = key + "_" + (i + 1).ToString(DNUMBER);

            // Check if there are elements
            if (!PlayerPrefs.HasKey(elementKey) || !PlayerPrefs.HasKey(elementKeyNext))
            {
                // A gap stops the shift early, but slot 9 is still written below.
                if (i > 0) break;
                Debug.LogWarning("LinkedPlayerPrefs: key(" + key + ") don't have elements;");
                break;
            }

            // Move up one element
            PlayerPrefs.SetString(elementKey, PlayerPrefs.GetString(elementKeyNext));
        }

        // Replace the last element with the new value
        PlayerPrefs.SetString(key + "_" + (MAXELEMENTS - 1).ToString(DNUMBER), value);
    }

    /// <summary>
    /// Overrided function debug string 
    /// </summary>
    /// <param name="key">The key of the linked list</param>
    /// <returns>Debug representation of the linked list</returns>
    public static new string ToString(string key)
    {
        // The string to return
        string retVal = "LinkedPlayerPrefs(" + key + ") {";

        // Do as many time as max elements to check if there's a linked list
        for (int i = 0; i < MAXELEMENTS; i++)
        {
            string elementKey = key + "_" + i.ToString(DNUMBER);

            // Check if there are elements
            if (!PlayerPrefs.HasKey(elementKey))
            {
                if (i > 0) break;
                Debug.LogWarning("LinkedPlayerPrefs: key(" + key + ") don't have elements;");
                break;
            }

            retVal += (i > 0 ? ", " : " ") + PlayerPrefs.GetString(elementKey);
        }

        retVal += " }";

        // Return the formated string of elements
        return retVal;
    }
}

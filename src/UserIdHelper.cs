/*
 * The user id sent with analytics: generated once per install and kept in PlayerPrefs.
 */
using System;
using UnityEngine;

public class UserIdHelper
{
    const string kUserIdKey = "user_id";

    public static readonly UserIdHelper Instance = new UserIdHelper();

    public string GetUserId()
    {
        string id = PlayerPrefs.GetString(kUserIdKey, string.Empty);
        if (id.Length == 0)
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(kUserIdKey, id);
            PlayerPrefs.Save();
        }
        return id;
    }
}

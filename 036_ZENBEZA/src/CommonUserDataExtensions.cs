/*
 * Extension methods that read typed values from an IUdCommonUserData by numeric property id. Text
 * getters go through GetPropertyText, which converts with ToString and cuts the text to a fixed
 * length. Number and flag getters use Convert, and all of them return null when the property is
 * absent. Card data is parsed by CardDataConverter and rendered back to text.
 */
using System;
using System.Collections.Generic;
using UdPluginApi.Utilities.CommonUsers;

using ZENBEZA.Utilities;

internal static class CommonUserDataExtensions

{

    internal static string GetNameText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1004, 32);

    }



    internal static string GetSurnameText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1005, 32);

    }



    internal static string GetFirstNameText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1003, 32);

    }



    internal static string GetMiddleNameText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1006, 32);

    }



    internal static string GetEmailText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1007, 32);

    }



    internal static string GetPhoneText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1008, 32);

    }



    internal static string GetAddressText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1009, 32);

    }



    internal static string GetCityText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1010, 32);

    }



    internal static string GetPostalCodeText(this IUdCommonUserData iUser)

    {

        // Postal code and code are cut at 16 characters and card number at 20, against 32 for the
        // name fields.
        return GetPropertyText(iUser, false, 1011, 16);

    }



    internal static string GetCardNumberText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 2003, 20);

    }



    internal static string GetCodeText(this IUdCommonUserData iUser)

    {

        return GetPropertyText(iUser, false, 1012, 16);

    }



    internal static string GetShortFirstNameText(this IUdCommonUserData iUser)

    {

        // Reads the same property as GetFirstNameText but cuts at 16 characters instead of 32.
        return GetPropertyText(iUser, false, 1003, 16);

    }



    internal static string GetFullText(this IUdCommonUserData iUser)

    {

        // Uses the overload without a limit, so the whole text is returned and an empty value
        // gives null.
        return GetPropertyText(iUser, false, 2001);

    }



    internal static string GetFormattedCardData(this IUdCommonUserData iUser)

    {

        object obj = iUser.GetProperty(false, 2002);

        // An absent property gives null and is not treated as a format error.
        if (obj == null)

        {

            return null;

        }



        byte[] bytes;



        try

        {

            // Any parse failure is rethrown as ArgumentException with the raw value in the
            // message.
            bytes = CardDataConverter.Parse(obj.ToString());

        }

        catch (Exception)

        {

            throw new ArgumentException(string.Format("Wrong format of card number '{0}'.", obj));

        }



        // The parsed bytes are rendered back to text, so stored card data comes out in one format.
        return CardDataConverter.ToString(0, bytes);

    }

    internal static int? GetPinNumber(this IUdCommonUserData iUser)
    {

        int? num = GetPropertyInt(iUser, true, 1001);

        // A PIN of zero counts as absent, e.g. 0 gives null and 1234 stays 1234.
        if ((num.GetValueOrDefault() == 0) && num.HasValue)
        {

            num = null;

        }
        return num;

    }

    internal static bool? IsActiveFlag(this IUdCommonUserData iUser)
    {
        return GetPropertyBool(iUser, false, 2006);

    }

    internal static bool? IsLockedFlag(this IUdCommonUserData iUser)
    {
        return GetPropertyBool(iUser, false, 2005);

    }

    internal static bool? IsAdminFlag(this IUdCommonUserData iUser)
    {
        return GetPropertyBool(iUser, false, 2004);

    }

    internal static int? GetBadgeNumber(this IUdCommonUserData iUser)
    {

        return GetPropertyInt(iUser, true, 1003);

    }

    internal static RemoteCredentials GetRemoteCredentials(this IUdCommonUserData iUser)
    {

        // Gives null when the property is absent or is not a RemoteCredentials.
        return iUser.GetProperty(true, 1004) as RemoteCredentials;

    }



    private static string GetPropertyText(IUdCommonUserData iUser, bool iFlag, int iProperty, int iLimit)

    {

        // Text getter with a length cap. A null property, or a null ToString result, gives null.
        object value = iUser.GetProperty(iFlag, iProperty);

        if (value == null)

        {

            return null;

        }

        string text = value.ToString();



        if (text == null)

        {

            return null;

        }



        // Example: a 40-character value with limit 32 returns its first 32 characters; one of
        // exactly 32 is returned as is.
        if (text.Length <= iLimit)

        {

            return text;

        }



        return text.Substring(0, iLimit);

    }



    private static string GetPropertyText(IUdCommonUserData iUser, bool iFlag, int iProperty)

    {

        object value = iUser.GetProperty(iFlag, iProperty);

        string text = value != null ? value.ToString() : null;

        // Unlike the capped overload, an empty string is turned into null here.
        if (string.IsNullOrEmpty(text))

        {

            return null;

        }



        return text;

    }

    private static int? GetPropertyInt(IUdCommonUserData iUser, bool iFlag, int iProperty)

    {

        object value = iUser.GetProperty(iFlag, iProperty);

        if (value == null)

        {

            return null;

        }



        // Convert.ToInt32 throws for values it cannot convert, such as non-numeric text.
        return new int?(Convert.ToInt32(value));

    }



    private static bool? GetPropertyBool(IUdCommonUserData iUser, bool iFlag, int iProperty)

    {

        object value = iUser.GetProperty(iFlag, iProperty);

        if (value == null)

        {

            return null;

        }



        // Convert.ToBoolean throws for values it cannot convert, such as text other than true or
        // false.
        return new bool?(Convert.ToBoolean(value));

    }

}

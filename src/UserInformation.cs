/*
 * Holds an account's name, gender and birth date, the date split into three int fields.
 */
using System;
using System.Globalization;

/// <summary>
/// Personal information of an account. The birthday is given and returned as "yyyy-MM-dd".
/// </summary>
[Serializable]
public class UserInformation
{
    public string name;
    public string gender;
    public int birth_Day;
    public int birth_Month;
    public int birth_Year;

    public UserInformation(string name, string gender, string birthday)
    {
        this.name = name;
        this.gender = gender;

        // A null or unparseable birthday leaves all three fields at 0, so Birthday() then returns
        // "0000-00-00".
        if (DateTime.TryParseExact(birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        {
            birth_Day = date.Day;
            birth_Month = date.Month;
            birth_Year = date.Year;
        }
    }

    public string Birthday()
    {
        return string.Format("{0:D4}-{1:D2}-{2:D2}", birth_Year, birth_Month, birth_Day);
    }
}

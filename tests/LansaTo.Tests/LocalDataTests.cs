/*
 * Checks local storage and input filtering. On a fresh reset the user database returns no users
 * and lansato.db exists under the persistent data path. The TextMeshPro digit and phone-number
 * validators filter simulated typing.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class LocalDataTests
    {
        public LocalDataTests() => TestApp.Reset();

        [Fact]
        public void TheUserDatabaseIsCreatedWithItsTable()
        {
            var users = SQLiteManager.Instance.GetUsers().ToList();

            Assert.Empty(users);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "lansato.db")));
        }

        [Fact]
        public void ValidatorsAcceptDigitsAndShapeAPhoneNumber()
        {
            var input = new GameObject("Input").AddComponent<TMP_InputField>();
            input.inputValidator = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            input.SimulateTyping("1a2-3");
            Assert.Equal("123", input.text);

            input.text = "";
            input.caretPosition = 0;
            input.inputValidator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
            input.SimulateTyping("11x9876543210");
            // Letters are dropped, the first three digits go in parentheses and are followed by
            // groups of three and four digits, and the two digits that no longer fit are left out.
            Assert.Equal("(119) 876-5432", input.text);
        }
    }
}

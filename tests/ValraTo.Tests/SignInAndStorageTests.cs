using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ValraTo.Helpers;
using ValraTo.Resources;
using Xunit;

namespace ValraTo.Tests
{
    public class SignInAndStorageTests
    {
        [Fact]
        public void SignInChecksAcceptGoodInputAndRefuseBadInput()
        {
            Assert.True(Validator.IsEmailValid("jane.doe+vpn@mail.example.com"));
            Assert.True(Validator.IsPasswordValid("secret12"));
            Assert.False(Validator.IsEmailValid(""));
            Assert.False(Validator.IsEmailValid("jane.doe@localhost"));
            Assert.False(Validator.IsEmailValid("jane@mail.c"));
            Assert.False(Validator.IsEmailValid("@mail.example.com"));
            Assert.False(Validator.IsPasswordValid(""));
            Assert.False(Validator.IsPasswordValid("secret 12"));
            Assert.False(Validator.IsPasswordValid("abc12"));
            Assert.False(Validator.IsPasswordValid(new string('a', 33)));
        }

        [Fact]
        public void StoredPasswordsReadBackAsWritten()
        {
            Assert.Equal("Frperg-12 mNZ", Rot13.Encode("Secret-12 zAM"));
            Assert.Equal("Secret-12 zAM", Rot13.Decode(Rot13.Encode("Secret-12 zAM")));
            Assert.Equal("", Rot13.Decode(null));
            Assert.Equal("", Rot13.Encode(""));
        }

        [Fact]
        public void EveryStringKeyHasItsDefaultText()
        {
            string source = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StaticStrings.cs.txt"));
            var keys = Regex.Matches(source, "GetValue\\(\"([A-Z0-9_]+)\"\\)").Select(m => m.Groups[1].Value).ToList();
            var strings = new I18nStrings();

            Assert.True(keys.Count > 100);
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty((string)strings.GetValue(key)), key));
            Assert.Contains("[count]", (string)strings.GetValue("SERVER_LIST_FETCH_FAILED"));
            Assert.Contains("[curver]", (string)strings.GetValue("NEW_UPDATE_AVAILABLE2"));
        }

        [Fact]
        public void ALoadedTranslationReplacesTheEnglishText()
        {
            var strings = new I18nStrings();

            strings.SetValue("SIGN_IN", "Anmelden");

            Assert.Equal("Anmelden", strings.GetValue("SIGN_IN"));
        }
    }

    public class LogTests : IDisposable
    {
        private readonly string logPath = Path.Combine(Path.GetTempPath(), "valrato-log-" + Guid.NewGuid().ToString("N"));
        private static string Stamp(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public LogTests()
        {
            Log.path = logPath;
        }

        public void Dispose()
        {
            File.Delete(logPath);
        }

        [Fact]
        public void PurgeDropsLinesOlderThanADayAndKeepsNewerOnes()
        {
            string newer = Stamp(DateTime.Now.AddHours(-23)) + ": (0.000) newer";
            File.WriteAllLines(logPath, new[] { Stamp(DateTime.Now.AddHours(-25)) + ": (0.000) old", "unstamped", newer, "continued" });

            Log.PurgeOldLines();

            Assert.Equal(new[] { newer, "continued" }, File.ReadAllLines(logPath));
        }

        [Fact]
        public void PurgeLeavesALogWithoutOldLinesAsItIs()
        {
            Log.Add("first");
            Log.Add("second");
            string[] before = File.ReadAllLines(logPath);

            Log.PurgeOldLines();

            Assert.Equal(before, File.ReadAllLines(logPath));
            Assert.EndsWith(") second", before[1]);
        }
    }
}

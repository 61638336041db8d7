/*
 * Tests the encrypted preferences and their helpers. Each type of value reads back, names and
 * values are stored encrypted, keys can be deleted, decryption works only with the right key, and
 * random keys stay within their length and character limits.
 */
using System.Reflection;
using PelreVan;
using PelreVan.CryptedPlayerPrefs;
using PelreVan.Utils;
using UnityEngine;
using Xunit;

public class LibraryTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test starts with empty preferences and a
    /// freshly set key and salt.
    /// </summary>
    public LibraryTests()
    {
        PlayerPrefs.DeleteAll();
        CAntiCheatPrefs.SetPrefsKeyAndSalt();
    }

    static string Stored(string name)
    {
        // Preference names are encrypted with the stored key and salt, so this reads the raw
        // stored value for a plain name.
        return PlayerPrefs.GetString(CAntiUtils.Encrypt(name, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt()));
    }

    [Fact]
    public void EachTypeReadsBackAndIsStoredEncrypted()
    {
        CAntiPrefs.SetInt("level", 7);
        CAntiPrefs.SetString("name", "ball");
        CAntiPrefs.SetFloat("speed", 2.5f);
        CAntiPrefs.SetDouble("time", 0.1);

        Assert.Equal(7, CAntiPrefs.GetInt("level"));
        Assert.Equal("ball", CAntiPrefs.GetString("name"));
        Assert.Equal(2.5f, CAntiPrefs.GetFloat("speed"));
        Assert.Equal(0.1, CAntiPrefs.GetDouble("time"));
        Assert.False(PlayerPrefs.HasKey("level"));
        Assert.NotEqual("", Stored("level"));
        Assert.DoesNotContain("7", Stored("level"));
        Assert.DoesNotContain("ball", Stored("name"));
    }

    [Fact]
    public void HasKeyDeleteKeyAndDeleteAllKeys()
    {
        CAntiPrefs.SetInt("a", 1);
        CAntiPrefs.SetInt("b", 2);
        Assert.True(CAntiPrefs.HasKey("a"));
        Assert.False(CAntiPrefs.HasKey("c"));

        CAntiPrefs.DeleteKey("a");
        Assert.False(CAntiPrefs.HasKey("a"));
        Assert.True(CAntiPrefs.HasKey("b"));

        CAntiPrefs.DeleteAllKeys();
        Assert.False(CAntiPrefs.HasKey("b"));
    }

    [Fact]
    public void DecryptGivesTheTextBackOnlyWithItsKey()
    {
        string secret = CAntiUtils.Encrypt("reflection", "first key", "saltsalt");

        Assert.NotEqual("reflection", secret);
        Assert.Equal("reflection", CAntiUtils.Decrypt(secret, "first key", "saltsalt"));
        string other;
        // A wrong key may either throw or return some other text; both count as failing to recover
        // the original.
        try { other = CAntiUtils.Decrypt(secret, "other key", "saltsalt"); }
        catch (TargetInvocationException) { other = null; }
        Assert.NotEqual("reflection", other);
    }

    [Fact]
    public void RandomKeysArePrintableWithinTheirLength()
    {
        for (int i = 0; i < 200; i++)
        {
            string key = CAntiUtils.GenerateRandomKey(5, 9);
            Assert.InRange(key.Length, 5, 9);
            // Keys must use only printable characters from '!' to '~', with no space, backslash or
            // double quote. The check covers 200 random keys.
            Assert.All(key, c => Assert.True(c > ' ' && c <= '~' && c != '\\' && c != '"', "bad character " + c));
        }
    }
}

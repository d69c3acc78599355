/*
 * Tests LinkedPlayerPrefs, which keeps an ordered list of strings under one key by storing each
 * element in PlayerPrefs under a numbered key. The list holds at most ten values. Also tests
 * SimpleAES, which encrypts with a given key and vector and writes the result as digits in groups
 * of three. Its decrypt must give back the input only with the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Melmera.Encryption;
using UnityEngine;
using Xunit;

public class SavedDataTests : HostTest
{
    [Fact]
    public void LinkedPrefsKeepValuesInOrderUntilDeleted()
    {
        LinkedPlayerPrefs.AddString("names", "ann");
        LinkedPlayerPrefs.AddString("names", "bob");
        LinkedPlayerPrefs.AddString("names", "cy");

        Assert.Equal(new[] { "ann", "bob", "cy" }, LinkedPlayerPrefs.GetString("names"));
        // Elements are stored under the key plus a zero-based three-digit suffix, so the second
        // value is names_001.
        Assert.Equal("bob", PlayerPrefs.GetString("names_001"));
        Assert.Equal("LinkedPlayerPrefs(names) { ann, bob, cy }", LinkedPlayerPrefs.ToString("names"));

        LinkedPlayerPrefs.DeleteKey("names");
        Assert.Empty(LinkedPlayerPrefs.GetString("names"));
        Assert.Contains("key(names) don't have elements", console);
    }

    [Fact]
    public void AesStringsDecryptToTheOriginalWithTheSameKeyOnly()
    {
        // The key and the vector are both 16 characters.
        SimpleAES aes = new SimpleAES("0123456789abcdef", "fedcba9876543210");
        string encrypted = aes.EncryptToString("hello world");

        // The encrypted string is only groups of three digits, each from 000 to 299.
        Assert.Matches(new Regex("^([0-2][0-9]{2})+$"), encrypted);
        Assert.Equal("hello world", aes.DecryptString(encrypted));
        Assert.Equal("hello world", aes.Decrypt(aes.Encrypt("hello world")));

        // With the wrong key, decryption either throws CryptographicException or returns different
        // text; either outcome passes.
        string other = null;
        try
        {
            other = new SimpleAES("fedcba9876543210", "fedcba9876543210").DecryptString(encrypted);
        }
        catch (CryptographicException)
        {
        }
        Assert.NotEqual("hello world", other);
        // A failed decryption leaves the instance usable: it still decrypts the original string
        // afterwards.
        try
        {
            aes.DecryptString(new SimpleAES("fedcba9876543210", "fedcba9876543210").EncryptToString("hello world"));
        }
        catch (CryptographicException)
        {
        }
        Assert.Equal("hello world", aes.DecryptString(encrypted));

        // Generated keys are 32 bytes and vectors 16, and two keys in a row differ.
        Assert.Equal(32, SimpleAES.GenerateEncryptionKey().Length);
        Assert.Equal(16, SimpleAES.GenerateEncryptionVector().Length);
        Assert.NotEqual(SimpleAES.GenerateEncryptionKey(), SimpleAES.GenerateEncryptionKey());
        aes.Dispose();
    }

    [Fact]
    public void AnEleventhValueDropsTheOldestAndAnEmptyStringIsRefused()
    {
        // Eleven adds against a limit of ten drop the oldest value, v0.
        for (int i = 0; i <= 10; i++) LinkedPlayerPrefs.AddString("rolls", "v" + i);

        Assert.Equal(new[] { "v1", "v2", "v3", "v4", "v5", "v6", "v7", "v8", "v9", "v10" }, LinkedPlayerPrefs.GetString("rolls"));
        // Assert.Throws requires exactly Exception, not a subclass, for empty input.
        Assert.Throws<Exception>(() => new SimpleAES("0123456789abcdef", "fedcba9876543210").StrToByteArray(""));
    }
}

/// <summary>
/// Hands the game's own key and salt to the encrypted preferences. The salt is the DES IV, so it
/// must stay exactly 8 bytes.
/// </summary>
public static class CAntiCheatPrefs {

    public static void SetPrefsKeyAndSalt()
    {
        PelreVan.CAntiKeys.SetPrefsKeyAndSalt("vs0}L!{u'oi;V[H+C`i>22/V", "1RDB.R6?");
    }
}

public static class themeSFX {
    // whether the theme decorations' sounds follow the effects volume
    public static bool ThemeSounds = true;
}

/// <summary>
/// The store a build is published in. Values 1 to 5 are stores with in-app billing (PlayIntroSound sets GUIAbout.unibill).
/// </summary>
public enum AppStore { NoStore, Samsung, QuariNix, TresDm }

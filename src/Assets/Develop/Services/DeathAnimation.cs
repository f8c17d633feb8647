/// A lynch animation, by its customization id. Normal is the plain hanging at the gallows.
public enum DeathAnimation
{
    Hanging = 0,
    Normal = Hanging,
    Burning = 1,
    Rock = 2,
    Lightning = 3,
    Guillotine = 4,
    Pixel = 5,
    Drowning = 6,
    BlastOff = 7
}

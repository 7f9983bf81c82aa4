/// <summary>
/// The second character's camera: the same follow camera as SmoothFollowClip.
/// </summary>
public class RomanSmoothFollow : SmoothFollowClip
{
}

/// <summary>
/// Android-specific subclass of WrapperBase that adds no members of its own.
/// </summary>
public class WrapperAndroid : WrapperBase
{

}

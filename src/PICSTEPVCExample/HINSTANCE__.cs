namespace PICSTEPVCExample
{
    public struct HINSTANCE__
    {
    }
}

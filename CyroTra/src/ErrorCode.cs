namespace CyroTra
{
}

/// <summary>
/// Scene model namespace; imported by Module3DGroup, holds no types yet.
/// </summary>
namespace Assets.Scripts.Scene.Model
{
}

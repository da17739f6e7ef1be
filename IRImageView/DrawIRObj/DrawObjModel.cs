// 命名空间仅由 IRDrawByPace.cs 的 using 引用
namespace IRImageView.ConfigData.DrawObjModel
{
}

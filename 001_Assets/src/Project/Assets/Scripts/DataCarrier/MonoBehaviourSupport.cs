// RoundData.cs が using するだけの名前空間
namespace MonoBehaviourSupport
{
}

// Stand-in for Unity.Rendering (Entities Graphics): the per-entity URP base colour override the project writes.
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Rendering
{
    public struct URPMaterialPropertyBaseColor : IComponentData
    {
        public float4 Value;
    }
}

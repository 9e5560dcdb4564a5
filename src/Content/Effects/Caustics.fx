// Caustic light on the rocks (RockCaustics): the sprite's light texture scrolled by (scrollX, scrollY),
// shaded by the gradient in sampler 1 and kept to the rock texture's pixels in sampler 2.
sampler LightSampler : register(s0) = sampler_state
{
    AddressU = Wrap;
    AddressV = Wrap;
};
sampler GradientSampler : register(s1);
sampler RockSampler : register(s2);

float scrollX;
float scrollY;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 light = tex2D(LightSampler, texCoord + float2(scrollX, scrollY));
    return light * tex2D(GradientSampler, texCoord) * tex2D(RockSampler, texCoord).a * color;
}

technique Caustics
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

// Bloom, last step (BloomComponent): adds the blurred bright parts (sampler 0) to the scene (sampler 1), each
// greyed or saturated by its saturation and scaled by its intensity.
sampler BloomSampler : register(s0);
sampler BaseSampler : register(s1);

float BloomIntensity;
float BaseIntensity;
float BloomSaturation;
float BaseSaturation;

float4 SetSaturation(float4 c, float saturation)
{
    float grey = dot(c.rgb, float3(0.2126, 0.7152, 0.0722));
    return lerp(grey, c, saturation);
}

float4 PixelShaderFunction(float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 bloom = SetSaturation(tex2D(BloomSampler, texCoord), BloomSaturation) * BloomIntensity;
    float4 base = SetSaturation(tex2D(BaseSampler, texCoord), BaseSaturation) * BaseIntensity;
    return base + bloom;
}

technique BloomCombine
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

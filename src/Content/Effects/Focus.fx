// Masks the sprite with the texture in sampler 1 (the focus-point render target in BlurFocus, the fade
// texture for the thumbnail reflections in LoadTankPreview): the two are multiplied.
sampler TextureSampler : register(s0);
sampler MaskSampler : register(s1);

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, texCoord) * tex2D(MaskSampler, texCoord) * color;
}

technique Focus
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

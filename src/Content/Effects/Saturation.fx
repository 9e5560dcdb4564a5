// Fades the sprite towards black and white and then black as fade goes from 1 (unchanged) to 0 (BlurFocus).
sampler TextureSampler : register(s0);

float fade;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 c = tex2D(TextureSampler, texCoord) * color;
    float grey = dot(c.rgb, float3(0.3, 0.59, 0.11));
    c.rgb = lerp(grey.xxx, c.rgb, fade) * fade;
    return c;
}

technique Saturation
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

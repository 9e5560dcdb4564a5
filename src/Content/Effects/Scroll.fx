// Draws the sprite's texture moved by (scrollX, scrollY) in texture coordinates, wrapping (Caustics).
sampler TextureSampler : register(s0) = sampler_state
{
    AddressU = Wrap;
    AddressV = Wrap;
};

float scrollX;
float scrollY;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    return tex2D(TextureSampler, texCoord + float2(scrollX, scrollY)) * color;
}

technique Scroll
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

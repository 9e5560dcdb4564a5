// Gaussian blur along one axis: 15 taps whose
// texture-coordinate offsets and weights the game computes (SampleOffsets, SampleWeights; odd count).
sampler TextureSampler : register(s0);

float SampleWeights[15];
float2 SampleOffsets[15];

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 sum = 0;
    for (int i = 0; i < 15; i++)
    {
        sum += tex2D(TextureSampler, texCoord + SampleOffsets[i]) * SampleWeights[i];
    }
    return sum * color;
}

technique GaussianBlur
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}

// Pixel shader of BrightnessContrastGammaEffect (ps_2_0 assembly; assembled with MojoShader's
// assembler into BrightnessContrastGammaEffect.ps). WPF hands in premultiplied colour: the colour
// is divided by alpha, scaled by Contrast (c1) and shifted by Brightness - 1 (c0), the alpha is
// scaled by Gamma (c2), and the colour is multiplied by the new alpha again.
ps_2_0
def c3, 0.0001, 1, 0, 0
dcl t0.xy
dcl_2d s0
texld r0, t0, s0
max r1.w, r0.w, c3.x
rcp r1.w, r1.w
mul r1.xyz, r0, r1.w
mad r1.xyz, r1, c1.x, c0.x
sub r1.xyz, r1, c3.y
mul_sat r2.w, r0.w, c2.x
mov_sat r1.xyz, r1
mul r2.xyz, r1, r2.w
mov oC0, r2

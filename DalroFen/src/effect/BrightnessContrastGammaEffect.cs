using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace DalroFen.effect
{
	/// <summary>
	/// Adjusts an element's colours on the GPU as UITool.changeColor does on a bitmap: colour ×
	/// Contrast + (Brightness − 1), alpha × Gamma; 1, 1, 1 leaves the image as it is. The pixel
	/// shader is BrightnessContrastGammaEffect.ps, assembled from the .asm file beside it.
	/// </summary>
	public class BrightnessContrastGammaEffect : ShaderEffect
	{
		private static readonly PixelShader shader = new PixelShader
		{
			UriSource = new Uri("pack://application:,,,/DalroFen;component/src/effect/BrightnessContrastGammaEffect.ps")
		};

		public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(BrightnessContrastGammaEffect), 0);
		public static readonly DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(BrightnessContrastGammaEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(0)));
		public static readonly DependencyProperty ContrastProperty = DependencyProperty.Register("Contrast", typeof(double), typeof(BrightnessContrastGammaEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(1)));
		public static readonly DependencyProperty GammaProperty = DependencyProperty.Register("Gamma", typeof(double), typeof(BrightnessContrastGammaEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(2)));

		public BrightnessContrastGammaEffect()
		{
			PixelShader = shader;
			UpdateShaderValue(InputProperty);
			UpdateShaderValue(BrightnessProperty);
			UpdateShaderValue(ContrastProperty);
			UpdateShaderValue(GammaProperty);
		}

		public Brush Input
		{
			get { return (Brush)GetValue(InputProperty); }
			set { SetValue(InputProperty, value); }
		}

		public double Brightness
		{
			get { return (double)GetValue(BrightnessProperty); }
			set { SetValue(BrightnessProperty, value); }
		}

		public double Contrast
		{
			get { return (double)GetValue(ContrastProperty); }
			set { SetValue(ContrastProperty, value); }
		}

		public double Gamma
		{
			get { return (double)GetValue(GammaProperty); }
			set { SetValue(GammaProperty, value); }
		}
	}
}

/*
 * Provides a small three-float vector and two image steps for terrain textures, built on
 * System.Drawing with unsafe pixel access. CompositeDecals blends a decal image over a diffuse
 * image, weighted per pixel by an alpha image, and writes the result back over the diffuse file.
 * createAlphaMaps reads a colour mask and turns each pixel into one weight per requested layer
 * through getAlpha. It then saves each layer as a greyscale BMP, and getLayerArray supplies the
 * layer codes for a 4- or 8-way split. All bitmaps are locked as 24bpp, so each pixel's bytes come
 * in blue, green, red order.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace BraroTor
{
	/// <summary>
	/// Mutable three-float vector. Every operator returns a new instance and works component by
	/// component, so * and / are not dot or cross products.
	/// </summary>
	public class point3
	{
		public point3()
		{
		}

		public point3(float _x, float _y, float _z)
		{
			this.x = _x;
			this.y = _y;
			this.z = _z;
		}

		public point3(point3 _point3)
		{
			this.x = _point3.x;
			this.y = _point3.y;
			this.z = _point3.z;
		}

		public static float Dot(point3 lhs, point3 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
		}

		public static point3 operator +(point3 lhs, point3 rhs)
		{
			return new point3(lhs.x + rhs.x, lhs.y + rhs.y, lhs.z + rhs.z);
		}

		public static point3 operator +(point3 lhs, float rhs)
		{
			return new point3(lhs.x + rhs, lhs.y + rhs, lhs.z + rhs);
		}

		public static point3 operator -(point3 lhs, point3 rhs)
		{
			return new point3(lhs.x - rhs.x, lhs.y - rhs.y, lhs.z - rhs.z);
		}

		public static point3 operator -(point3 lhs, float rhs)
		{
			return new point3(lhs.x - rhs, lhs.y - rhs, lhs.z - rhs);
		}

		/// <summary>
		/// Subtracts each component from a scalar; getAlpha uses 1f - color to get each channel's
		/// complement.
		/// </summary>
		public static point3 operator -(float lhs, point3 rhs)
		{
			return new point3(lhs - rhs.x, lhs - rhs.y, lhs - rhs.z);
		}

		public static point3 operator *(point3 lhs, point3 rhs)
		{
			return new point3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
		}

		public static point3 operator *(point3 lhs, float rhs)
		{
			return new point3(lhs.x * rhs, lhs.y * rhs, lhs.z * rhs);
		}

		public static point3 operator /(point3 lhs, point3 rhs)
		{
			return new point3(lhs.x / rhs.x, lhs.y / rhs.y, lhs.z / rhs.z);
		}

		public static point3 operator /(point3 lhs, float rhs)
		{
			return new point3(lhs.x / rhs, lhs.y / rhs, lhs.z / rhs);
		}

		public float x = 0f;

		public float y = 0f;

		public float z = 0f;
	}

	public class DecalCompositer
	{
		/// <summary>
		/// Reads decal and alpha from their paths and deletes both files afterwards. It overwrites
		/// the diffuse path with BMP-encoded data whatever that path's extension.
		/// </summary>
		public unsafe void CompositeDecals(string decal, string alpha, string diffuse)
		{
			Bitmap decalBitmap = new Bitmap(decal);
			Bitmap alphaBitmap = new Bitmap(alpha);
			int extensionStart = diffuse.Length - Path.GetExtension(diffuse).Length;
			int extensionLength = diffuse.Length - extensionStart;
			string extension = diffuse.Substring(extensionStart, extensionLength);
			// Diffuse is loaded from a copy in the temp folder, since GDI+ keeps a file-based
			// Bitmap's source open and saving back over that same path would fail.
			string tempFile = Path.Combine(Path.GetTempPath(), "TerrainBake_diffuse_TempFile" + extension);
			File.Copy(diffuse, tempFile, true);
			Bitmap diffuseBitmap = new Bitmap(tempFile);
			BitmapData decalData = decalBitmap.LockBits(new Rectangle(0, 0, decalBitmap.Width, decalBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			BitmapData alphaData = alphaBitmap.LockBits(new Rectangle(0, 0, alphaBitmap.Width, alphaBitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			BitmapData diffuseData = diffuseBitmap.LockBits(new Rectangle(0, 0, diffuseBitmap.Width, diffuseBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			// Only the overlap of all three images is processed, so reads stay inside every
			// buffer; diffuse pixels outside it stay unchanged.
			int width = Math.Min(diffuseBitmap.Width, Math.Min(decalBitmap.Width, alphaBitmap.Width));
			int height = Math.Min(diffuseBitmap.Height, Math.Min(decalBitmap.Height, alphaBitmap.Height));
			for (int i = 0; i < height; i++)
			{
				byte* decalRow = (byte*)(void*)decalData.Scan0 + i * decalData.Stride;
				byte* alphaRow = (byte*)(void*)alphaData.Scan0 + i * alphaData.Stride;
				byte* diffuseRow = (byte*)(void*)diffuseData.Scan0 + i * diffuseData.Stride;
				for (int j = 0; j < width; j++)
				{
					// Only the alpha image's first byte, blue, sets the weight: 0 keeps diffuse
					// and 255 takes the decal. Example: byte 51 gives 0.2, so diffuse 200 and
					// decal 100 blend to about 180, truncated by the byte cast.
					float weight = (float)alphaRow[j * 3] / byte.MaxValue;
					byte red = (byte)(diffuseRow[j * 3 + 2] * (1f - weight) + decalRow[j * 3 + 2] * weight);
					byte green = (byte)(diffuseRow[j * 3 + 1] * (1f - weight) + decalRow[j * 3 + 1] * weight);
					byte blue = (byte)(diffuseRow[j * 3] * (1f - weight) + decalRow[j * 3] * weight);
					diffuseRow[j * 3 + 2] = red;
					diffuseRow[j * 3 + 1] = green;
					diffuseRow[j * 3] = blue;
				}
			}
			decalBitmap.UnlockBits(decalData);
			alphaBitmap.UnlockBits(alphaData);
			decalBitmap.Dispose();
			alphaBitmap.Dispose();
			File.Delete(decal);
			File.Delete(alpha);
			// Diffuse is unlocked only after the loop has written into its locked buffer, and
			// before Save so the changes reach the file.
			diffuseBitmap.UnlockBits(diffuseData);
			diffuseBitmap.Save(diffuse, ImageFormat.Bmp);
			diffuseBitmap.Dispose();
			File.Delete(tempFile);
		}
	}

	public class TerrainMaskConverter
	{
		/// <summary>
		/// Each layer code names a corner of the RGB cube. Per channel, the weight uses c where
		/// that corner is 1 and 1 - c where it is 0, and multiplies the three. Example: color (0,
		/// 0.5, 1) gives blue (layer 3) 1*0.5*1 = 0.5 and cyan (layer 7) 0.5. Weights over all
		/// eight corners sum to 1.
		/// </summary>
		public float[] getAlpha(point3 color, int[] layerArray)
		{
			float[] alphas = new float[layerArray.Count<int>()];
			point3 inverse = 1f - color;
			for (int i = 0; i < layerArray.Count<int>(); i++)
			{
				int layer = layerArray[i];
				// Codes outside 1 to 8, including 0, keep this zero vector and so score like layer
				// 1's black corner.
				point3 layerColor = new point3();
				switch (layer)
				{
					case 1:
						layerColor = new point3(0f, 0f, 0f);
						break;
					case 2:
						layerColor = new point3(1f, 1f, 1f);
						break;
					case 3:
						layerColor = new point3(0f, 0f, 1f);
						break;
					case 4:
						layerColor = new point3(1f, 1f, 0f);
						break;
					case 5:
						layerColor = new point3(0f, 1f, 0f);
						break;
					case 6:
						layerColor = new point3(1f, 0f, 1f);
						break;
					case 7:
						layerColor = new point3(0f, 1f, 1f);
						break;
					case 8:
						layerColor = new point3(1f, 0f, 0f);
						break;
				}
				float xWeight = layerColor.x * color.x + (1f - layerColor.x) * inverse.x;
				float yWeight = layerColor.y * color.y + (1f - layerColor.y) * inverse.y;
				float zWeight = layerColor.z * color.z + (1f - layerColor.z) * inverse.z;
				alphas[i] = xWeight * yWeight * zWeight;
			}
			return alphas;
		}

		/// <summary>
		/// Returns type - 1 codes and leaves out black (1), which takes the remainder. Type 4 gives
		/// blue, green and cyan, and type 8 gives the seven other corners. Any other type returns
		/// zeros, and type 0 or less throws because the array size is negative.
		/// </summary>
		public int[] getLayerArray(int type)
		{
			int[] layers = new int[type - 1];
			switch (type)
			{
				case 4:
					layers[0] = 3;
					layers[1] = 5;
					layers[2] = 7;
					break;
				case 8:
					layers[0] = 3;
					layers[1] = 5;
					layers[2] = 7;
					layers[3] = 2;
					layers[4] = 4;
					layers[5] = 6;
					layers[6] = 8;
					break;
			}
			return layers;
		}

		public unsafe void createAlphaMaps(string filename, int[] layerArray)
		{
			Bitmap mask = new Bitmap(filename);
			// Weights for every pixel and layer are computed first, indexed [row, column, layer],
			// and then written out as one bitmap per layer.
			float[,,] alphas = new float[mask.Height, mask.Width, layerArray.Count<int>()];
			BitmapData maskData = mask.LockBits(new Rectangle(0, 0, mask.Width, mask.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			for (int i = 0; i < mask.Height; i++)
			{
				byte* maskRow = (byte*)(void*)maskData.Scan0 + i * maskData.Stride;
				for (int j = 0; j < mask.Width; j++)
				{
					// Byte 2 is red, so x, y and z hold red, green and blue scaled to 0..1.
					float x = (float)maskRow[j * 3 + 2] / byte.MaxValue;
					float y = (float)maskRow[j * 3 + 1] / byte.MaxValue;
					float z = (float)maskRow[j * 3] / byte.MaxValue;
					point3 color = new point3(x, y, z);
					float[] alpha = getAlpha(color, layerArray);
					for (int k = 0; k < alpha.Count<float>(); k++)
					{
						alphas[i, j, k] = alpha[k];
					}
				}
			}
			mask.UnlockBits(maskData);
			string directoryName = Path.GetDirectoryName(Path.GetFullPath(filename));
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
			for (int layer = 0; layer < layerArray.Count<int>(); layer++)
			{
				Bitmap layerBitmap = new Bitmap(mask.Width, mask.Height, PixelFormat.Format24bppRgb);
				BitmapData layerData = layerBitmap.LockBits(new Rectangle(0, 0, layerBitmap.Width, layerBitmap.Height), ImageLockMode.WriteOnly, layerBitmap.PixelFormat);
				// Layer files sit next to the mask and are numbered from 1 in layerArray order, so
				// index 0 becomes _Layer1.bmp. Any old file with that name is deleted first.
				string layerFile = directoryName + "/" + fileNameWithoutExtension + "_Layer" + (layer + 1) + ".bmp";
				File.Delete(layerFile);
				for (int i = 0; i < layerBitmap.Height; i++)
				{
					byte* layerRow = (byte*)(void*)layerData.Scan0 + i * layerData.Stride;
					for (int j = 0; j < layerBitmap.Width; j++)
					{
						// Each weight is a product of values in 0..1, so scaling by 255 and
						// truncating gives 0..255; the clamp only bounds the top.
						int value = (int)(alphas[i, j, layer] * 255f);
						if (value > 255)
						{
							value = 255;
						}
						byte grey = (byte)value;
						layerRow[j * 3 + 2] = grey;
						layerRow[j * 3 + 1] = grey;
						layerRow[j * 3] = grey;
					}
				}
				layerBitmap.UnlockBits(layerData);
				layerBitmap.Save(layerFile, ImageFormat.Bmp);
				layerBitmap.Dispose();
			}
			mask.Dispose();
		}
	}
}

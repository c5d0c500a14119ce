using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace BraroTor
{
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
		public unsafe void CompositeDecals(string decal, string alpha, string diffuse)
		{
			Bitmap bitmap = new Bitmap(decal);
			Bitmap bitmap2 = new Bitmap(alpha);
			int num = diffuse.Length - Path.GetExtension(diffuse).Length;
			int length = diffuse.Length - num;
			string text = diffuse.Substring(num, length);
			string text2 = Path.Combine(Path.GetTempPath(), "TerrainBake_diffuse_TempFile" + text);
			File.Copy(diffuse, text2, true);
			Bitmap bitmap3 = new Bitmap(text2);
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			BitmapData bitmapData2 = bitmap2.LockBits(new Rectangle(0, 0, bitmap2.Width, bitmap2.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			BitmapData bitmapData3 = bitmap3.LockBits(new Rectangle(0, 0, bitmap3.Width, bitmap3.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			int width = Math.Min(bitmap3.Width, Math.Min(bitmap.Width, bitmap2.Width));
			int height = Math.Min(bitmap3.Height, Math.Min(bitmap.Height, bitmap2.Height));
			for (int i = 0; i < height; i++)
			{
				byte* ptr = (byte*)(void*)bitmapData.Scan0 + i * bitmapData.Stride;
				byte* ptr2 = (byte*)(void*)bitmapData2.Scan0 + i * bitmapData2.Stride;
				byte* ptr3 = (byte*)(void*)bitmapData3.Scan0 + i * bitmapData3.Stride;
				for (int j = 0; j < width; j++)
				{
					float num2 = (float)(int)ptr2[j * 3] / byte.MaxValue;
					byte b = (byte)((float)(int)ptr3[j * 3 + 2] * (1f - num2) + (float)(int)ptr[j * 3 + 2] * num2);
					byte b2 = (byte)((float)(int)ptr3[j * 3 + 1] * (1f - num2) + (float)(int)ptr[j * 3 + 1] * num2);
					byte b3 = (byte)((float)(int)ptr3[j * 3] * (1f - num2) + (float)(int)ptr[j * 3] * num2);
					ptr3[j * 3 + 2] = b;
					ptr3[j * 3 + 1] = b2;
					ptr3[j * 3] = b3;
				}
			}
			bitmap.UnlockBits(bitmapData);
			bitmap2.UnlockBits(bitmapData2);
			bitmap.Dispose();
			bitmap2.Dispose();
			File.Delete(decal);
			File.Delete(alpha);
			bitmap3.UnlockBits(bitmapData3);
			bitmap3.Save(diffuse, ImageFormat.Bmp);
			bitmap3.Dispose();
			File.Delete(text2);
		}
	}

	public class TerrainMaskConverter
	{
		public float[] getAlpha(point3 color, int[] layerArray)
		{
			float[] array = new float[layerArray.Count<int>()];
			point3 point = 1f - color;
			for (int i = 0; i < layerArray.Count<int>(); i++)
			{
				int num = layerArray[i];
				point3 point2 = new point3();
				switch (num)
				{
					case 1:
						point2 = new point3(0f, 0f, 0f);
						break;
					case 2:
						point2 = new point3(1f, 1f, 1f);
						break;
					case 3:
						point2 = new point3(0f, 0f, 1f);
						break;
					case 4:
						point2 = new point3(1f, 1f, 0f);
						break;
					case 5:
						point2 = new point3(0f, 1f, 0f);
						break;
					case 6:
						point2 = new point3(1f, 0f, 1f);
						break;
					case 7:
						point2 = new point3(0f, 1f, 1f);
						break;
					case 8:
						point2 = new point3(1f, 0f, 0f);
						break;
				}
				float num2 = point2.x * color.x + (1f - point2.x) * point.x;
				float num3 = point2.y * color.y + (1f - point2.y) * point.y;
				float num4 = point2.z * color.z + (1f - point2.z) * point.z;
				array[i] = num2 * num3 * num4;
			}
			return array;
		}

		public int[] getLayerArray(int type)
		{
			int[] array = new int[type - 1];
			switch (type)
			{
				case 4:
					array[0] = 3;
					array[1] = 5;
					array[2] = 7;
					break;
				case 8:
					array[0] = 3;
					array[1] = 5;
					array[2] = 7;
					array[3] = 2;
					array[4] = 4;
					array[5] = 6;
					array[6] = 8;
					break;
			}
			return array;
		}

		public unsafe void createAlphaMaps(string filename, int[] layerArray)
		{
			Bitmap bitmap = new Bitmap(filename);
			float[,,] array = new float[bitmap.Height, bitmap.Width, layerArray.Count<int>()];
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			for (int i = 0; i < bitmap.Height; i++)
			{
				byte* ptr = (byte*)(void*)bitmapData.Scan0 + i * bitmapData.Stride;
				for (int j = 0; j < bitmap.Width; j++)
				{
					float x = (float)(int)ptr[j * 3 + 2] / byte.MaxValue;
					float y = (float)(int)ptr[j * 3 + 1] / byte.MaxValue;
					float z = (float)(int)ptr[j * 3] / byte.MaxValue;
					point3 color = new point3(x, y, z);
					float[] alpha = getAlpha(color, layerArray);
					for (int k = 0; k < alpha.Count<float>(); k++)
					{
						array[i, j, k] = alpha[k];
					}
				}
			}
			bitmap.UnlockBits(bitmapData);
			string directoryName = Path.GetDirectoryName(Path.GetFullPath(filename));
			string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
			for (int l = 0; l < layerArray.Count<int>(); l++)
			{
				Bitmap bitmap2 = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
				BitmapData bitmapData2 = bitmap2.LockBits(new Rectangle(0, 0, bitmap2.Width, bitmap2.Height), ImageLockMode.WriteOnly, bitmap2.PixelFormat);
				string text = string.Concat(new object[]
				{
					directoryName,
					"/",
					fileNameWithoutExtension,
					"_Layer",
					l + 1,
					".bmp"
				});
				File.Delete(text);
				for (int m = 0; m < bitmap2.Height; m++)
				{
					byte* ptr2 = (byte*)(void*)bitmapData2.Scan0 + m * bitmapData2.Stride;
					for (int n = 0; n < bitmap2.Width; n++)
					{
						int num = (int)(array[m, n, l] * 255f);
						if (num > 255)
						{
							num = 255;
						}
						byte b = (byte)num;
						ptr2[n * 3 + 2] = b;
						ptr2[n * 3 + 1] = b;
						ptr2[n * 3] = b;
					}
				}
				bitmap2.UnlockBits(bitmapData2);
				bitmap2.Save(text, ImageFormat.Bmp);
				bitmap2.Dispose();
			}
			bitmap.Dispose();
		}
	}
}

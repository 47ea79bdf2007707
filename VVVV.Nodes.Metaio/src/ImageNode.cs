/*
 * Shows an ImageStruct from the tracking pipeline as a Direct3D 9 texture and reports its size and
 * region of interest. The node keeps a single texture resource. The resource is recreated whenever
 * the incoming width or height differs from the size it was last built with. When the host asks
 * for texture data, each texel is filled from the image buffer. The layout is chosen by colour
 * format: three-byte camera frames or four-byte stream frames.
 */
#region usings
using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Core.Logging;
using VVVV.Utils.VMath;
using VVVV.Utils.SlimDX;
using VVVV.Utils.VColor;

using SlimDX;
using SlimDX.Direct3D9;

using NorroZo;
using System.Runtime.InteropServices;
#endregion usings

namespace VVVV.Nodes.Metaio
{
	#region PluginInfo
	[PluginInfo(Name = "Image", Category = "metaio", Author = "evbefen", Tags = "AR")]
	#endregion PluginInfo
	public unsafe class ImageNode : IPluginEvaluate, IPartImportsSatisfiedNotification, IDisposable
	{
		#region fields & pins
		[Input("Image", IsSingle = true)]
		IDiffSpread<ImageStruct> FInImage;

		[Output("Texture Out")]
		public ISpread<TextureResource<Info>> FTextureOut;

		[Output("Width")]
		ISpread<int> FOutWidth;

		[Output("Height")]
		ISpread<int> FOutHeight;

		[Output("HasROI")]
		ISpread<bool> FOutHasROI;

		[Output("ROI")]
		ISpread<Vector4D> FOutROI;

		[Import()]
		public ILogger FLogger;

		int width = 0;
		int height = 0;
		double timeStamp = 0;
		/// <summary>
		/// Holds left, upper, right and lower in x, y, z and w, and is reset to zero whenever the
		/// input has no region.
		/// </summary>
		Vector4D roi = new Vector4D(0);

		bool disposed = false;

		public class Info
		{
			public int Width;
			public int Height;
		}
		#endregion fields & pins
		
		public void OnImportsSatisfied()
		{
			FTextureOut.SliceCount = 0;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(!this.disposed)
				{
					this.disposed = true;
					FTextureOut.ResizeAndDispose(0, CreateTextureResource);
				}
			}
		}

		//called when data for any output pin is requested
		public void Evaluate(int SpreadMax)
		{
			// Keeps exactly one texture slice, creating it through CreateTextureResource when the
			// spread is empty.
			FTextureOut.ResizeAndDispose(1, CreateTextureResource);

			// With no image, the size and region outputs are zeroed but the existing texture is
			// left in place.
			if(FInImage.SliceCount == 0 || FInImage[0] == null)
			{
				FOutWidth[0] = 0;
				FOutHeight[0] = 0;
				FOutHasROI[0] = false;
				FOutROI[0] = new Vector4D(0);
				return;
			}

			TextureResource<Info> streamTexture = FTextureOut[0];

			Info info = streamTexture.Metadata;

			// width and height are the fields set by the last CreateTextureResource. A frame that
			// grows from 320x240 to 640x480 therefore disposes the texture and builds one with the
			// new size.
			if(FInImage[0].width != width || FInImage[0].height != this.height)
			{
				//dipose of resource
				streamTexture.Dispose();
				//create new resource
				streamTexture = CreateTextureResource();
				//get new info
				info = streamTexture.Metadata;
			}

			if(FInImage[0].timestamp != timeStamp)
			{
				timeStamp = FInImage[0].timestamp;

				streamTexture.NeedsUpdate = true; //update between times
			}
			else
			{
				streamTexture.NeedsUpdate = true; //synced update
			}

			if(FInImage[0].hasRegionOfInterest)
			{
				// Rebuilds the stored vector only when a component differs.
				if(FInImage[0].roiLeft != roi.x || FInImage[0].roiUpper != roi.y || FInImage[0].roiRight != roi.z || FInImage[0].roiLower != roi.w)
					roi = new Vector4D(FInImage[0].roiLeft, FInImage[0].roiUpper, FInImage[0].roiRight, FInImage[0].roiLower);
			}
			else
			{
				if(roi.Length != 0d) roi = new Vector4D(0);
			}

			// The write-back is needed because the resource may have been recreated above.
			FTextureOut[0] = streamTexture;
			FOutWidth[0] = width;
			FOutHeight[0] = height;
			FOutHasROI[0] = FInImage[0].hasRegionOfInterest;
			FOutROI[0] = roi;
		}

		TextureResource<Info> CreateTextureResource()
		{
			int w, h;
			// With no image, a 16x16 texture is built; Evaluate then recreates it once a real
			// frame with a different size arrives.
			if(FInImage.SliceCount > 0 && FInImage[0] != null)
			{
				w = FInImage[0].width;
				h = FInImage[0].height;
			}
			else
			{
				w = 16;
				h = 16;
			}
			width = w;
			height = h;

			Info info = new Info{
				Width = w,
				Height = h,
			};

			return TextureResource.Create<Info>(
				info,
				CreateTexture,
				UpdateTexture
			);
		}
		
		Texture CreateTexture(Info info, Device device)
		{
			// Clamps each side to at least 1 so a zero-sized image still yields a valid texture.
			return TextureUtils.CreateTexture(device, Math.Max(info.Width, 1), Math.Max(info.Height, 1));
		}
		
		void UpdateTexture(Info info, Texture texture)
		{
			if(FInImage.SliceCount == 0 || FInImage[0] == null) return;

			// Formats other than RGB8 and RGBA8 leave the texture contents untouched.
			if(FInImage[0].colorFormat == ECOLOR_FORMAT.ECF_RGB8)
			{
				texture.Fill32BitTexInPlace<Info>(info, FillCameraTexture);
			}
			else if(FInImage[0].colorFormat == ECOLOR_FORMAT.ECF_RGBA8)
			{
				texture.Fill32BitTexInPlace<Info>(info, FillStreamTexture);
			}
		}

		void FillCameraTexture(uint* data, int row, int col, int width, int height, Info info)
		{
			// Three bytes per pixel, row-major. At col 2, row 1 and width 4, the index is 6 + 12 =
			// 18.
			int index = col * 3 + row * info.Width * 3;
			// The bytes are read in reverse, so the third byte becomes red and the first becomes
			// blue, with alpha fixed at 255.
			var val = UInt32Utils.fromARGB(255, FInImage[0].buffer[index+2], FInImage[0].buffer[index+1], FInImage[0].buffer[index+0]);
			TextureUtils.SetPtrVal2D(data, val, row, col, width);
		}

		void FillStreamTexture(uint* data, int row, int col, int width, int height, Info info)
		{
			int index = col * 4 + row * info.Width * 4;
			// Byte 3 is alpha and bytes 0-2 are red, green and blue. Combined with the Source
			// node's rotation, the stream's original first byte ends up as alpha.
			var val = UInt32Utils.fromARGB(FInImage[0].buffer[index+3], FInImage[0].buffer[index+0], FInImage[0].buffer[index+1], FInImage[0].buffer[index+2]);
			TextureUtils.SetPtrVal2D(data, val, row, col, width);
		}
	}
}

/*
 * Defines the value passed from a source node to the tracking node: a SourceType tag plus a camera
 * description or an image. The constructor leaves both of these null.
 */
using VVVV.PluginInterfaces.V2;
using NorroZo;

namespace VVVV.Nodes.Metaio
{	
	/// <summary>
	/// The tracking node starts Camera sources itself; for Stream sources it pushes imageStruct to
	/// the SDK each frame.
	/// </summary>
	public enum SourceType
	{
	    Camera, Stream
	}
	
	public class Source
	{
	    private SourceType _type;
	    
	    private Camera _camera;
	    
	    private ImageStruct _imageStruct;
	    
	    #region properties
	    public SourceType type
	    {
	        get {return _type;}
	        set {_type = value;}
	    }
	    
	    public Camera camera
	    {
	        get {return _camera;}
	        set {_camera = value;}
	    }
	    
	    public ImageStruct imageStruct
	    {
	        get {return _imageStruct;}
	        set {_imageStruct = value;}
	    }
	    #endregion
	    
	    public Source()
	    {
	        camera = null;
	        imageStruct = null;
	    }
	}
}

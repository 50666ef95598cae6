using System;

namespace FTPServer.EVTEDORBusinessLogic
{
    /// <summary>
    /// Single instance modes of the application.
    /// </summary>
    public enum SingleInstanceModes
    {
        NotInited = 0,
        /// <summary>
        /// Allows only ONE instance of the application for all users on the PC.
        /// </summary>
        ForEveryUser
    }
    /// <summary>
    /// Description of the SHGetFileInfo Flags enumeration
    /// </summary>
    public enum SHGFI_Flag : uint
    {
        /// <summary>
        /// Retrieve the handle to the icon that represents the file and the index of the icon within the systemimage list. The handle is copied to the hIcon member of the SHFILEINFO structure pointed to by psfi, and the index is copied to the iIcon member.
        /// </summary>
        SHGFI_ICON = 0x000000100,		// get icon 

        /// <summary>
        /// Modify SHGFI_ICON, causing the function to retrieve the file's large icon. The SHGFI_ICON flag must also be set.
        /// </summary>
        SHGFI_LARGEICON = 0x000000000,		// get large icon 

        /// <summary>
        /// Modify SHGFI_ICON, causing the function to retrieve the file's small icon. The SHGFI_ICON flag must also be set.
        /// </summary>
        SHGFI_SMALLICON = 0x000000001,		// get small icon 

        /// <summary>
        /// Modify SHGFI_ICON, causing the function to retrieve the file's selected icon, which is typically displayed when the item is selected. The SHGFI_ICON flag must also be set.
        /// </summary>
        SHGFI_OPENICON = 0x000000002,		// get open icon 

        /// <summary>
        /// Modify SHGFI_ICON, causing the function to retrieve a Shell-sized icon. The SHGFI_ICON flag must also be set.
        /// </summary>
        SHGFI_SHELLICONSIZE = 0x000000004,	// get shell size icon 

        /// <summary>
        /// Indicates that the function should not access the file specified by pszPath, but act as if it exists with the file attributes passed in dwFileAttributes.
        /// </summary>
        SHGFI_USEFILEATTRIBUTES = 0x000000010,	// use passed dwFileAttribute 

        /// <summary>
        /// Apply the appropriate overlays to the file's icon. The SHGFI_ICON flag must also be set. 
        /// </summary>
        SHGFI_ADDOVERLAYS = 0x000000020,		// apply the appropriate overlays
        
        /// <summary>
        /// Modify SHGFI_ATTRIBUTES to indicate that the dwAttributes member of the SHFILEINFO structure contains the specific attributes that are desired. 
        /// </summary>
        SHGFI_ATTR_SPECIFIED = 0x000020000,	// get only specified attributes
        
        /// <summary>
        /// Retrieve the name of the file that contains the icon representing the file specified by pszPath, as returned by the IExtractIcon::GetIconLocation method of the file's icon handler. Also retrieve the icon index within that file. The name of the file containing the icon is copied to the szDisplayName member of the SHFILEINFO structure specified by psfi. The icon's index is copied to that structure's iIcon member.
        /// </summary>
        SHGFI_ICONLOCATION = 0x000001000,		// get icon location
        
        /// <summary>
        /// Retrieve the type of the executable file if pszPath identifies an executable file. The information is packed into the return value. This flag cannot be specified with any other flags. 
        /// </summary>
        SHGFI_EXETYPE = 0x000002000,		// return exe type
        
        /// <summary>
        /// Retrieve the index of a system image list icon. If successful, the index is copied to the iIcon member of psfi. The return value is a handle to the system image list. Only those images whose indices are successfully copied to iIcon are valid. Attempting to access other images in the system image list will result in undefined behavior. 
        /// </summary>
        SHGFI_SYSICONINDEX = 0x000004000,		// get system icon index 
        
        /// <summary>
        /// Add the link overlay to the file's icon. The SHGFI_ICON flag must also be set. 
        /// </summary>
        SHGFI_LINKOVERLAY = 0x000008000,		// put a link overlay on icon
        
        /// <summary>
        /// Retrieve the string that describes the file's icon type. The string is copied to the szTypeName member of the SHFILEINFO structure specified by psfi.
        /// </summary>
        SHGFI_TYPENAME = 0x000000400,		// get type name 
        
        /// <summary>
        /// Retrieve the display name for the file, which is the name as it appears in Windows Explorer. The name is copied to the szDisplayName member of the SHFILEINFO structure specified by psfi.
        /// </summary>
        SHGFI_DISPLAYNAME = 0x000000200,		// get display name 
    }
}

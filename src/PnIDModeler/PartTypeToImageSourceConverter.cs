/*
 * Turns a part view model or a type name into an image path or image object for display, trying
 * several sources in a fixed order. A class-name substitution from the shared modeler context wins
 * first. Next comes a lazily built static map from project standard and lowercase class name to
 * icon paths, searched with three progressively normalized keys. Then keyword matching picks a
 * built-in icon, and a default icon comes last. The map is filled once from embedded resource
 * header, resource script and tool-catalog XML files plus eight mechanical palette catalogs, and
 * is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Globalization;

namespace PnIDModeler
{
    public class PartTypeToImageSourceConverter: IValueConverter
    {
        /// <summary>
        /// Maps a project standard name (such as PIP, ISA or Mechanical) to lowercase class names,
        /// and each class name to the list of image paths found for it; getIconFileName reads only
        /// the first path. It stays null until the first getIconFileName call builds it, then stays
        /// for the process and is shared by all converter instances.
        /// </summary>
        static Dictionary<string, Dictionary<string, List<string>>> __classname2imagefilename=null ;

        /// <summary>
        /// Returns the first hit among palette substitution, icon map lookups, keyword fallbacks
        /// and the default icon. Null comes back only for a null value, or for a value that is
        /// neither a part view model nor a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            // Candidate keys, all lowercase; for a part, PartType is added before ClassName, so
            // every pass below tries the type first.
            List<string> strContents = new List<string>() ;
            if(value is PnIDModeler.ViewModels.PartInfoViewModel)
            {
                PnIDModeler.ViewModels.PartInfoViewModel part = value as PnIDModeler.ViewModels.PartInfoViewModel ;
                strContents.Add(part.PartType.ToLower());
                strContents.Add(part.ClassName.ToLower());
            }
            else if (value is string)
            {
                strContents.Add((value as string).ToLower());
            }
            if (strContents.Count == 0)
                return null;

            #region update imagepath from substitution palettes.
            // Substitution palette images take precedence over every other lookup. This applies
            // only to part view models, not to plain strings, and uses the class name alone.
            var partViewModel = value as PnIDModeler.ViewModels.PartInfoViewModel;
            if (partViewModel != null)
            {
                object result = getImageFromSubstitutionPalettes(partViewModel.ClassName);
                if (result != null)
                    return result;
            }
            #endregion

            // The first pass uses the keys unchanged. A found path is checked with
            // UriUtl.ResourceExists; if it is not found, the same path with spaces turned into
            // hyphens is tried, e.g. ../Resources/ClassImages/gate valve.png becomes
            // ../Resources/ClassImages/gate-valve.png. An empty result means no map entry and
            // skips the retry.
            foreach (string strLowerCaseContent in strContents)
            {
                var context = PnIDModeler.Models.PnIdModelerContext.getPnIdModelerContext();
                if (context != null)
                {
                    var trueName = getIconFileName(context.getProjectStandard(), strLowerCaseContent);
                    if (UriUtl.ResourceExists(trueName))
                        return trueName;
                    else if (!string.IsNullOrEmpty(trueName))
                    { // Replace Blank Char.
                        trueName = trueName.Replace(" ", "-");
                        if (UriUtl.ResourceExists(trueName))
                            return trueName;
                    }
                }
            }

            // The second pass strips spaces from the key, matching the space-free aliases that
            // both map builders add; e.g. gate valve is looked up as gatevalve.
            foreach (string strLowerCaseContent in strContents)
            {
                var context = PnIDModeler.Models.PnIdModelerContext.getPnIdModelerContext();
                if (context != null)
                {
                    var trueName = getIconFileName(context.getProjectStandard(), strLowerCaseContent.Replace(" ", ""));
                    if (UriUtl.ResourceExists(trueName))
                        return trueName;
                    else if (!string.IsNullOrEmpty(trueName))
                    { // Replace Blank Char.
                        trueName = trueName.Replace(" ", "-");
                        if (UriUtl.ResourceExists(trueName))
                            return trueName;
                    }
                }
            }
            // The third pass also strips hyphens, matching the extra aliases stored by the
            // mechanical builder; e.g. gate-valve is looked up as gatevalve.
            foreach (string strLowerCaseContent in strContents)
            {
                var context = PnIDModeler.Models.PnIdModelerContext.getPnIdModelerContext();
                if (context != null)
                {
                    var trueName = getIconFileName(context.getProjectStandard(), strLowerCaseContent.Replace(" ", "").Replace("-", ""));
                    if (UriUtl.ResourceExists(trueName))
                        return trueName;
                    else if (!string.IsNullOrEmpty(trueName))
                    { // Replace Blank Char.
                        trueName = trueName.Replace(" ", "-");
                        if (UriUtl.ResourceExists(trueName))
                            return trueName;
                    }
                }
            }

            // Keyword fallback on the space-free key, where the first Contains match wins. More
            // specific words are tested before general ones, e.g. primarylinesegment and
            // existingprimary before primary, and vessel near the end. Each key runs through the
            // whole chain before the next key is tried, so a part's type beats its class name.
            foreach (string strLowerCaseContent in strContents)
            {
                string value1 = strLowerCaseContent.Replace(" ", "");
                if (value1.Contains("ballvalve"))
                    return "../Resources/ClassIcons/BallValve.png";
                else if (value1.Contains("checkvalve"))
                    return "../Resources/ClassIcons/CheckValve.png";
                else if (value1.Contains("gatevalve"))
                    return "../Resources/ClassIcons/GateValve.png";
                else if (value1.Contains("globevalve"))
                    return "../Resources/ClassIcons/GlobeValve.png";
                else if (value1.Contains("needlevalve"))
                    return "../Resources/ClassIcons/NeedleValve.png";
                else if (value1.Contains("plugvalve"))
                    return "../Resources/ClassIcons/PlugValve.png";
                else if (value1.Contains("primarylinesegment"))
                    return "../Resources/ClassIcons/Primary.png";
                else if (value1.Contains("existingprimary"))
                    return "../Resources/ClassIcons/ExistingPrimary.png";
                else if (value1.Contains("concentricreducer"))
                    return "../Resources/ClassIcons/ConcentricReducer.png";
                else if (value1.Contains("eccentricreducer"))
                    return "../Resources/ClassIcons/EccentricReducer.png";
                else if (value1.Contains("general1heatexchanger"))
                    return "../Resources/ClassIcons/General1HeatExchanger.png";
                else if (value1.Contains("general2heatexchanger"))
                    return "../Resources/ClassIcons/General2HeatExchanger.png";
                else if (value1.Contains("shelltubeheatexchanger"))
                    return "../Resources/ClassIcons/ShellTubeHeatExchanger.png";
                else if (value1.Contains("centrifugalpump") || value1.Contains("horizontalcentrifugalpump") || value1.Contains("verticalinlinepump"))
                    return "../Resources/ClassIcons/HorizontalCentrifugalPump.png";
                else if (value1.Contains("conerooftank"))
                    return "../Resources/ClassIcons/ConeRoofTank.png";
                else if (value1.Contains("domerooftank"))
                    return "../Resources/ClassIcons/DomeRoofTank.png";
                else if (value1.Contains("tematypebeu"))
                    return "../Resources/ClassIcons/heatexchanger.png";
                else if (value1.Contains("vessel"))
                    return "../Resources/ClassIcons/vessel.png";
                else if (value1.Contains("primary"))
                    return "../Resources/ClassIcons/Primary.png";
            }
            
            // Reached when no key matched any source above.
            return "../Resources/ClassIcons/DefaultComponent.png" ;
        }
        /// <summary>
        /// Find Substitution Palettes Images using Class Name.
        /// </summary>
        /// <param name="pipclassName">Class Name in my palettes.</param>
        private object getImageFromSubstitutionPalettes(string pipclassName)
        {
            // Gives null when there is no context or no substitution map. The class name is
            // lowercased before the lookup, and the stored object is returned as it is, so it may
            // be a path or an image.
            var context = PnIDModeler.Models.PnIdModelerContext.getPnIdModelerContext();
            if (context == null || context.SubstitutionPalettesImages == null)
                return null;

            if (context.SubstitutionPalettesImages.ContainsKey(pipclassName.ToLower()))
            {
                return context.SubstitutionPalettesImages[pipclassName.ToLower()];
            }
            return null;
        }
        private string getIconFileName(string standard, string pnpClassName)
        {
            // The map is built on the first call only; later calls, from any converter instance,
            // reuse the static map.
            if (__classname2imagefilename == null)
                buildClassname2ImageFileNameMap();

            // The project standard is searched first and PIP second as a fallback; a PIP project
            // is searched once.
            List<string> standards = new List<string>() ;
            standards.Add(standard);
            if (!standards.Contains("PIP"))
                standards.Add("PIP");

            Dictionary<string, List<string>> dic = null;
            foreach (string str in standards)
            {
                // An exact standard entry is preferred. A standard whose name contains ISO but has
                // no entry of its own, e.g. XYZ-ISO, borrows the ISO entry.
                if (__classname2imagefilename.ContainsKey(str))
                    dic = __classname2imagefilename[str];
                else if(str.Contains("ISO") && __classname2imagefilename.ContainsKey("ISO"))
                    dic = __classname2imagefilename["ISO"];
                // Only the first stored path for the class is used, because the builders append
                // every matching 64-pixel image.
                if (dic != null && dic.ContainsKey(pnpClassName))
                {
                    var files = dic[pnpClassName];
                    if (files != null && files.Count > 0)
                    {
                        var value = files[0];
                        // A "Dark_" prefix on the file name is cut so the light icon of the pair
                        // is used. For example ".../Dark_pump.png" becomes ".../pump.png".
                        if (System.IO.Path.GetFileName(value).StartsWith("Dark_"))
                            value = value.Remove(value.Length - System.IO.Path.GetFileName(value).Length, 5);
                        return value;
                    }
                }
            }
            // ISA projects get one more fallback, the Mechanical palette map, which is consulted
            // only after both the ISA and PIP entries missed. Unlike the path above, a Dark_ file
            // name is returned here unchanged.
            if (standard == "ISA")
            {
                if (__classname2imagefilename.ContainsKey("Mechanical"))
                {
                    var dic1 = __classname2imagefilename["Mechanical"];
                    List<string> datalist = null;
                    if (dic1.ContainsKey(pnpClassName))
                    {
                        datalist = dic1[pnpClassName];
                    }
                    if (datalist != null && datalist.Count > 0)
                    {
                        return datalist[0];
                    }
                }
            }
            // An empty string means no entry; Convert treats it as not found and skips its hyphen
            // retry.
            return "";
            
        }

        /// <summary>
        /// Reads the standard from the second underscore-separated token of a resource identifier,
        /// e.g. IDS_ISA_PUMP gives ISA and IDS_PUMP gives PIP. Any second token outside the five
        /// listed names also yields PIP.
        /// </summary>
        private string retrieveProjectStandard(string resourcestr)
        {
            string[] values = resourcestr.Split(new char[] { '_' });
            List<string> standValues = new List<string>() { "PIP", "ISA", "ISO", "DIN", "JIS-ISO" };
            if (values.Length > 1 && standValues.IndexOf(values[1]) != -1)
            {
                return values[1];
            }
            return "PIP";
        }

        /// <summary>
        /// Fills the static map from three embedded files, each needing the maps from the ones
        /// before. The header gives numeric id to identifier name. The resource script gives
        /// identifier to bitmap base name and identifier to class name. The tool catalog ties a
        /// numeric id to a class name and its 64-pixel images. The two script maps are handed back
        /// for the mechanical pass.
        /// </summary>
        void buildClassname2ImageFileNameMapDefault(out Dictionary<string, string> resourceInt2Str,
                                    out Dictionary<string, string> resource2image,
                                    out Dictionary<string, string> resource2classname)
        {
            resourceInt2Str = new Dictionary<string, string>();
            resource2image = new Dictionary<string, string>();
            resource2classname = new Dictionary<string, string>();
            string imagerelativepath = "../Resources/ClassImages/";

            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string filepath = "PnIDModeler.Resources.ClassImages.AcPpAssetUiResource.h" ;
            using (Stream hfileStream = myAssembly.GetManifestResourceStream(filepath))
            {
                using (StreamReader hfileSR = new StreamReader(hfileStream))
                {
                    string str = null;
                    while ((str = hfileSR.ReadLine()) != null)
                    {
                        // Tabs become spaces so one space split handles both separators.
                        str = str.Replace("\t", " ");
                        var parts = str.Split( new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
                        // Only lines shaped as #define NAME NUMBER are kept, keyed by the number
                        // text; e.g. #define IDS_ISA_PUMP 1200 maps 1200 to IDS_ISA_PUMP. A later
                        // define with the same number replaces the earlier one.
                        if (parts.Length == 3 && parts[0] == "#define")
                        {
                            int resourceint = 0;
                            if (int.TryParse(parts[2], out resourceint))
                            {
                                resourceInt2Str[parts[2]] = parts[1];
                            }
                        }
                    }
                }
            }

            filepath = "PnIDModeler.Resources.ClassImages.AcPpAssetUiRes.rc";
            using (Stream rcfileStream = myAssembly.GetManifestResourceStream(filepath))
            {
                using (StreamReader rcfileSR = new StreamReader(rcfileStream))
                {
                    String str = null;
                    while((str=rcfileSR.ReadLine()) != null)
                    {
                        str = str.Replace("\t", " ");
                        var parts = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length >= 2)
                        {
                            // Bitmap lines keep only the file name without folder or extension;
                            // e.g. IDB_PUMP BITMAP "res\pump64.bmp" stores pump64 under IDB_PUMP.
                            // The quote test requires index above zero, so a quote at the very
                            // start of the line is not accepted.
                            if (parts[1] == "BITMAP")
                            {
                                int strS = str.IndexOf('"');
                                int strEnd = str.LastIndexOf('"');
                                if(strS>0 && strEnd>0 && strEnd>strS)
                                {
                                    var imagepath = str.Substring(strS+1, strEnd - strS - 1);
                                    int index1 = imagepath.LastIndexOf('\\');
                                    int index2 = imagepath.LastIndexOf('.');
                                    // If the last dot is not after the last backslash, the quoted
                                    // path is kept whole.
                                    if(index2>index1 )
                                    {
                                        imagepath = imagepath.Substring(index1 + 1, index2 - index1 - 1);
                                    }
                                    resource2image[parts[0]] = imagepath;
                                }
                            }
                            else if(parts[0].StartsWith("IDS_"))
                            {
                                int strS = str.IndexOf('"');
                                int strEnd = str.LastIndexOf('"');
                                if (strS > 0 && strEnd > 0 && strEnd > strS)
                                {
                                    var classname = str.Substring(strS + 1, strEnd - strS - 1);
                                    resource2classname[parts[0]] = classname;
                                }
                            }
                        }
                    }
                }
            }
            filepath = "PnIDModeler.Resources.ClassImages.AcPpAssetToolCatalog.atc";
            using (Stream fileStream = myAssembly.GetManifestResourceStream(filepath))
            {
                var xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.Load(fileStream);
                // Each Properties node is one catalog item. The resource attribute on its ItemName
                // holds the numeric id, which is resolved through the header map to an identifier
                // and then through the string table to a class name. Items that fail either step
                // are skipped.
                var nodelist = xmlDoc.SelectNodes("//Properties");
                foreach(XmlNode node in nodelist)
                {
                    var nameNode=node.SelectSingleNode("ItemName");
                    if(nameNode!=null)
                    {
                        var resourcestr = nameNode.Attributes["resource"] != null ? nameNode.Attributes["resource"].Value : null  ;
                        if(resourcestr!=null && resourceInt2Str.ContainsKey(resourcestr))
                        {
                            string fullResource = resourceInt2Str[resourcestr] ;
                            if(resource2classname.ContainsKey(fullResource)) //Get Class Name.
                            {
                                string projectStand = retrieveProjectStandard(fullResource) ;
                                string className=resource2classname[fullResource].ToLower() ;

                                XmlNodeList imageNodes=node.SelectNodes(".//Image") ;
                                // Only images whose cx attribute is exactly 64 are used; other
                                // sizes are ignored.
                                if(imageNodes.Count >0)
                                {
                                    List<XmlNode> image_64=new List<XmlNode>() ;
                                    foreach(XmlNode imageNode in imageNodes)
                                    {
                                        if(imageNode.Attributes["cx"]!=null && imageNode.Attributes["cx"].Value=="64")
                                        {
                                            image_64.Add(imageNode);
                                        }
                                    }
                                    foreach (var imageNode in image_64)
                                    {
                                        resourcestr = imageNode.Attributes["resource"] != null ? imageNode.Attributes["resource"].Value : null;
                                        if (resourcestr != null)
                                        {
                                            // Image ids are uppercased, and when not found they
                                            // are retried with the _DARK suffix toggled, so a
                                            // catalog naming either half of a light/dark pair
                                            // still resolves; e.g. a missing PUMP64 tries
                                            // PUMP64_DARK.
                                            resourcestr = resourcestr.ToUpper();
                                            if (!resource2image.ContainsKey(resourcestr))
                                            {
                                                if (resourcestr.EndsWith("_DARK"))
                                                {
                                                    resourcestr = resourcestr.Substring(0, resourcestr.Length - 5);
                                                }
                                                else
                                                {
                                                    resourcestr = resourcestr + "_DARK";
                                                }
                                            }
                                            // The path is ../Resources/ClassImages/ plus the
                                            // bitmap base name and .png. It is stored under the
                                            // standard and lowercase class name, and again under
                                            // the space-free class name so Convert's second pass
                                            // can match. Repeated paths are not filtered.
                                            if (resource2image.ContainsKey(resourcestr))
                                            {
                                                var path = resource2image[resourcestr] + ".png";
                                                path = imagerelativepath + path;
                                                if(!__classname2imagefilename.ContainsKey(projectStand))
                                                {
                                                    __classname2imagefilename[projectStand] = new Dictionary<string, List<string>>();
                                                }
                                                if(!__classname2imagefilename[projectStand].ContainsKey(className))
                                                {
                                                    __classname2imagefilename[projectStand][className] = new List<string>();
                                                }
                                                __classname2imagefilename[projectStand][className].Add(path);

                                                var className2 = className.Replace(" ", "");
                                                if (className2 != className)
                                                {
                                                    if (!__classname2imagefilename[projectStand].ContainsKey(className2))
                                                    {
                                                        __classname2imagefilename[projectStand][className2] = new List<string>();
                                                    }
                                                    __classname2imagefilename[projectStand][className2].Add(path);
                                                }
                                            }
                                        }
                                    }                                    
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Mechanical standard to the static map from eight fixed embedded palette catalogs.
        /// Here the class name is the ItemName text itself. An image comes either from its src
        /// attribute, as a file under the mechanical palette folder, or from its resource id,
        /// resolved through resource2image as in the default pass. It must run after the default
        /// builder, whose resource2image it reads.
        /// </summary>
        void buildClassname2ImageFileNameMapMechanical(Dictionary<string, string> resource2image,
                                    Dictionary<string, string> resource2classname)
        {
            string pnidMechanicalPaletteImagePath = "../Resources/Mechanical_ToolPalette/" ;
            string imagerelativepath = "../Resources/ClassImages/";
            List<string> filepath = new List<string>() 
            {
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Equipment - Air Side_92C4D517-F56E-4431-8034-A52931E4BEFF.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Equipment - Fluid Side_2DF3C481-A503-4374-99A8-0C6E6E7F5F05.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Fittings_EEA746C3-7DC2-4EBF-918C-BF0C5993CB8C.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.General Components_CF9254E8-EEAF-4A50-AEF2-9517381D2201.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Instruments_0445451B-DF04-4E07-9C06-A7FA6FD820DA.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Non-Engineering_4DEE86CB-D66B-46D3-846A-2E4E99634827.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Tab Lines_3B4F7569-8714-4591-9569-997B1DA2187C.atc",
                @"PnIDModeler.Resources.Mechanical_ToolPalette.Valves_A0A107FE-E5A7-46B9-82F6-E32E8DC5790F.atc",
            };
            string projectStand = "Mechanical";
            Assembly myAssembly = Assembly.GetExecutingAssembly();

            foreach (string filepathelm in filepath)
            {
                using (Stream fileStream = myAssembly.GetManifestResourceStream(filepathelm))
                {

                    var xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(fileStream);
                    var nodelist = xmlDoc.SelectNodes("//Properties");

                    foreach (XmlNode node in nodelist)
                    {
                        var nameNode = node.SelectSingleNode("ItemName");
                        if (nameNode != null)
                        {
                            string className = nameNode.InnerText;
                            if (!string.IsNullOrEmpty(className))
                            {
                                XmlNodeList imageNodes = node.SelectNodes(".//Image");
                                if (imageNodes.Count > 0)
                                {
                                    className = className.ToLower();
                                    #region get image 64
                                    List<XmlNode> image_64 = new List<XmlNode>();
                                    foreach (XmlNode imageNode in imageNodes)
                                    {
                                        if (imageNode.Attributes["cx"] != null && imageNode.Attributes["cx"].Value == "64")
                                        {
                                            image_64.Add(imageNode);
                                        }
                                    }
                                    #endregion

                                    List<string> imagePathes = new List<string>();
                                    foreach (var imageNode in image_64)
                                    {
                                        // A src attribute wins over resource, and its value is
                                        // appended to the palette folder as it stands.
                                        var resourcestr = imageNode.Attributes["src"] != null ? imageNode.Attributes["src"].Value : null;
                                        if (resourcestr == null)
                                        {
                                            resourcestr = imageNode.Attributes["resource"] != null ? imageNode.Attributes["resource"].Value : null;
                                            if (resourcestr != null)
                                            {
                                                resourcestr = resourcestr.ToUpper();
                                                if (!resource2image.ContainsKey(resourcestr))
                                                {
                                                    if (resourcestr.EndsWith("_DARK"))
                                                    {
                                                        resourcestr = resourcestr.Substring(0, resourcestr.Length - 5);
                                                    }
                                                    else
                                                    {
                                                        resourcestr = resourcestr + "_DARK";
                                                    }
                                                }
                                                if (resource2image.ContainsKey(resourcestr))
                                                {
                                                    var path = resource2image[resourcestr] + ".png";
                                                    path = imagerelativepath + path;
                                                    imagePathes.Add(path);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            imagePathes.Add(pnidMechanicalPaletteImagePath + resourcestr);
                                        }
                                    }

                                    // Three duct classes with no usable image fall back to a plain
                                    // line image; other classes without images add nothing.
                                    if (imagePathes.Count == 0)
                                    {
                                        if ((className == "supplyduct") || (className == "exhaustduct") || (className == "returnduct"))
                                        {
                                            imagePathes.Add(imagerelativepath + "just_simple_line64.png");
                                        }
                                    }
                                    // Each path is stored under up to four keys, so all three of
                                    // Convert's passes and a name without its style suffix can
                                    // hit. For example, ball-valve style is stored as itself,
                                    // ball-valvestyle, ballvalvestyle and ballvalve. An alias is
                                    // skipped only when it equals the original name, so two
                                    // aliases that coincide both add the path to the same list.
                                    foreach (var path in imagePathes)
                                    {
                                        #region remove in file name blank.
                                        if (!__classname2imagefilename.ContainsKey(projectStand))
                                        {
                                            __classname2imagefilename[projectStand] = new Dictionary<string, List<string>>();
                                        }
                                        if (!__classname2imagefilename[projectStand].ContainsKey(className))
                                        {
                                            __classname2imagefilename[projectStand][className] = new List<string>();
                                        }
                                        __classname2imagefilename[projectStand][className].Add(path);

                                        var className2 = className.Replace(" ", "");
                                        if (className2 != className)
                                        {
                                            if (!__classname2imagefilename[projectStand].ContainsKey(className2))
                                            {
                                                __classname2imagefilename[projectStand][className2] = new List<string>();
                                            }
                                            __classname2imagefilename[projectStand][className2].Add(path);
                                        }
                                        var className3 = className.Replace(" ", "").Replace("-","");
                                        if (className3 != className)
                                        {
                                            if (!__classname2imagefilename[projectStand].ContainsKey(className3))
                                            {
                                                __classname2imagefilename[projectStand][className3] = new List<string>();
                                            }
                                            __classname2imagefilename[projectStand][className3].Add(path);
                                        }
                                        var className4 = className.Replace(" style", "").Replace(" ","").Replace("-","");
                                        if (className != className4)
                                        {
                                            if (!__classname2imagefilename[projectStand].ContainsKey(className4))
                                            {
                                                __classname2imagefilename[projectStand][className4] = new List<string>();
                                            }
                                            __classname2imagefilename[projectStand][className4].Add(path);
                                        }
                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the static map to empty before the builders write into it. The default pass runs
        /// before the mechanical pass, which needs resource2image from the first.
        /// </summary>
        void buildClassname2ImageFileNameMap()
        {
            __classname2imagefilename = new Dictionary<string, Dictionary<string, List<string>>>();

            Dictionary<string, string> resourceInt2Str;
            Dictionary<string, string> resource2image;
            Dictionary<string, string> resource2classname;
            buildClassname2ImageFileNameMapDefault(out resourceInt2Str,
                                    out resource2image,
                                    out resource2classname);
            buildClassname2ImageFileNameMapMechanical(resource2image,
                                    resource2classname);
        }
        /// <summary>
        /// Icons are display-only; converting back is not supported and throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

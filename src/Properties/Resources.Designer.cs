namespace ExportMetadata.Properties
{
	using System;
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		internal Resources()
		{
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if ((resourceMan == null))
				{
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ExportMetadata.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}
		
		internal static string AppendDateAndTime
		{
			get
			{
				return ResourceManager.GetString("AppendDateAndTime", resourceCulture);
			}
		}
		
		internal static string ApprovalStatus
		{
			get
			{
				return ResourceManager.GetString("ApprovalStatus", resourceCulture);
			}
		}
		
		internal static string buttonCancel
		{
			get
			{
				return ResourceManager.GetString("buttonCancel", resourceCulture);
			}
		}
		
		internal static string buttonOK
		{
			get
			{
				return ResourceManager.GetString("buttonOK", resourceCulture);
			}
		}
		
		internal static string DateTimeFormatForFileName
		{
			get
			{
				return ResourceManager.GetString("DateTimeFormatForFileName", resourceCulture);
			}
		}
		
		internal static string DocumentControlNumber
		{
			get
			{
				return ResourceManager.GetString("DocumentControlNumber", resourceCulture);
			}
		}
		
		internal static string DocumentId
		{
			get
			{
				return ResourceManager.GetString("DocumentId", resourceCulture);
			}
		}
		
		internal static string DocumentName
		{
			get
			{
				return ResourceManager.GetString("DocumentName", resourceCulture);
			}
		}
		
		internal static string DocumentSchema
		{
			get
			{
				return ResourceManager.GetString("DocumentSchema", resourceCulture);
			}
		}
		
		internal static string DocumentSchemaId
		{
			get
			{
				return ResourceManager.GetString("DocumentSchemaId", resourceCulture);
			}
		}
		
		internal static string ErrorExportMetadataCaption
		{
			get
			{
				return ResourceManager.GetString("ErrorExportMetadataCaption", resourceCulture);
			}
		}
		
		internal static string ErrorExportMetadataFailedConfiguration
		{
			get
			{
				return ResourceManager.GetString("ErrorExportMetadataFailedConfiguration", resourceCulture);
			}
		}
		
		internal static string ErrorMessageConfigNotFound
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageConfigNotFound", resourceCulture);
			}
		}
		
		internal static string ErrorMessageInvalidConfigXML
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageInvalidConfigXML", resourceCulture);
			}
		}
		
		internal static string ErrorMessageInvalidOperation
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageInvalidOperation", resourceCulture);
			}
		}
		
		internal static string ErrorMessageSpecialSymbolsXML
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageSpecialSymbolsXML", resourceCulture);
			}
		}
		
		internal static string ErrorMessageTagCharactersAreEmptyOrWhiteSpace
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageTagCharactersAreEmptyOrWhiteSpace", resourceCulture);
			}
		}
		
		internal static string ErrorMessageTemplateFileNotFound
		{
			get
			{
				return ResourceManager.GetString("ErrorMessageTemplateFileNotFound", resourceCulture);
			}
		}
		
		internal static string ErrorPlugInSpecificMessage
		{
			get
			{
				return ResourceManager.GetString("ErrorPlugInSpecificMessage", resourceCulture);
			}
		}
		
		internal static string ErrorUnauthorizedAccess
		{
			get
			{
				return ResourceManager.GetString("ErrorUnauthorizedAccess", resourceCulture);
			}
		}
		
		internal static string ExportMetadataConfigFilename
		{
			get
			{
				return ResourceManager.GetString("ExportMetadataConfigFilename", resourceCulture);
			}
		}
		
		internal static string FileName
		{
			get
			{
				return ResourceManager.GetString("FileName", resourceCulture);
			}
		}
		
		internal static string HideDetails
		{
			get
			{
				return ResourceManager.GetString("HideDetails", resourceCulture);
			}
		}
		
		internal static string MessageFileExistsText
		{
			get
			{
				return ResourceManager.GetString("MessageFileExistsText", resourceCulture);
			}
		}
		
		internal static string MessageFileExistsTextDetails
		{
			get
			{
				return ResourceManager.GetString("MessageFileExistsTextDetails", resourceCulture);
			}
		}
		
		internal static string No
		{
			get
			{
				return ResourceManager.GetString("No", resourceCulture);
			}
		}
		
		internal static string NoMatchingField
		{
			get
			{
				return ResourceManager.GetString("NoMatchingField", resourceCulture);
			}
		}
		
		internal static string Owner
		{
			get
			{
				return ResourceManager.GetString("Owner", resourceCulture);
			}
		}
		
		internal static string PlugInName
		{
			get
			{
				return ResourceManager.GetString("PlugInName", resourceCulture);
			}
		}
		
		internal static string PostProcessCommand
		{
			get
			{
				return ResourceManager.GetString("PostProcessCommand", resourceCulture);
			}
		}
		
		internal static string Retry
		{
			get
			{
				return ResourceManager.GetString("Retry", resourceCulture);
			}
		}
		
		internal static string SeparatorBetweenField
		{
			get
			{
				return ResourceManager.GetString("SeparatorBetweenField", resourceCulture);
			}
		}
		
		internal static string SeparatorBetweenFieldValues
		{
			get
			{
				return ResourceManager.GetString("SeparatorBetweenFieldValues", resourceCulture);
			}
		}
		
		internal static string ShowDetails
		{
			get
			{
				return ResourceManager.GetString("ShowDetails", resourceCulture);
			}
		}
		
		internal static string TagEndCharacters
		{
			get
			{
				return ResourceManager.GetString("TagEndCharacters", resourceCulture);
			}
		}
		
		internal static string TagStartCharacters
		{
			get
			{
				return ResourceManager.GetString("TagStartCharacters", resourceCulture);
			}
		}
		
		internal static string TemplatePath
		{
			get
			{
				return ResourceManager.GetString("TemplatePath", resourceCulture);
			}
		}
		
		internal static string Version
		{
			get
			{
				return ResourceManager.GetString("Version", resourceCulture);
			}
		}
		
		internal static string VersionControlNumber
		{
			get
			{
				return ResourceManager.GetString("VersionControlNumber", resourceCulture);
			}
		}
		
		internal static string WaitForDeletion
		{
			get
			{
				return ResourceManager.GetString("WaitForDeletion", resourceCulture);
			}
		}
		
		internal static string Yes
		{
			get
			{
				return ResourceManager.GetString("Yes", resourceCulture);
			}
		}
	}
}

// Stand-in for the M-Files client COM API (MFilesAPI): the enumerations the M-Files connector uses.
namespace MFilesAPI
{
    public enum MFAuthType { MFAuthTypeUnknown = 0, MFAuthTypeLoggedOnWindowsUser = 1, MFAuthTypeSpecificWindowsUser = 2, MFAuthTypeSpecificMFilesUser = 3 }

    public enum MFServerConnection { MFServerConnectionAnonymous = 0, MFServerConnectionAuthenticated = 1 }

    public enum MFDataType
    {
        MFDatatypeUninitialized = 0, MFDatatypeText = 1, MFDatatypeInteger = 2, MFDatatypeFloating = 3,
        MFDatatypeDate = 5, MFDatatypeTime = 6, MFDatatypeTimestamp = 7, MFDatatypeBoolean = 8,
        MFDatatypeLookup = 9, MFDatatypeMultiSelectLookup = 10, MFDatatypeMultiLineText = 13
    }

    /// <summary>
    /// Only equal and not-equal are defined in this stub, while the real M-Files condition types
    /// also include comparisons such as greater-than and contains.
    /// </summary>
    public enum MFConditionType { MFConditionTypeEqual = 1, MFConditionTypeNotEqual = 2 }

    public enum MFStatusType { MFStatusTypeObjectTypeID = 6, MFStatusTypeDeleted = 5 }

    public enum MFSearchFlags { MFSearchFlagNone = 0, MFSearchFlagDisableRelevancyRanking = 32 }

    public enum MFValueListItemPropertyDef { MFValueListItemPropertyDefID = 1, MFValueListItemPropertyDefName = 2 }

    public enum MFParentChildBehavior { MFParentChildBehaviorNone = 0 }

    public enum MFExternalDBRefreshType { MFExternalDBRefreshTypeNone = 0 }

    public enum MFBuiltInPropertyDef
    {
        MFBuiltInPropertyDefNameOrTitle = 0, MFBuiltInPropertyDefVersionComment = 33,
        MFBuiltInPropertyDefWorkflow = 38, MFBuiltInPropertyDefState = 39, MFBuiltInPropertyDefClass = 100
    }

    public enum MFPropertyDefAccess { MFPropertyDefAccessEdit = 1 }

    public enum MFObjectTypeAccess { MFObjectTypeAccessAddNewItems = 1 }

    public enum MFObjectAccess { MFObjectAccessRead = 1 }

    public enum MFDependencyRelation { MFDependencyRelationNone = 0, MFDependencyRelationFilterByOwner = 1 }

    public enum MFAutomaticValueType { MFAutomaticValueTypeNone = 0, MFAutomaticValueTypeCalculatedWithPlaceholders = 2 }

    public enum MFUpdateType { MFUpdateTypeNormal = 0, MFUpdateTypeServerAutomatic = 2 }
}

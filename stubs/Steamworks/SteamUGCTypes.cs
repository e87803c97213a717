// Stands in for the Steamworks.NET handle types, enums and callback structs of Steam Workshop (UGC) that
// the game uses (part of the local Steam client stand-in; see SteamAPI.cs and SteamUGC.cs).
using System.Globalization;

namespace Steamworks {

    public enum EWorkshopFileType {
        k_EWorkshopFileTypeCommunity = 0,
    }

    public enum ERemoteStoragePublishedFileVisibility {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
    }

    public struct AppId_t {
        public uint m_AppId;

        public AppId_t(uint value) {
            m_AppId = value;
        }

        public override string ToString() { return m_AppId.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>A Workshop item's id; ToString gives the decimal number, 0 is the invalid id.</summary>
    public struct PublishedFileId_t {
        public ulong m_PublishedFileId;

        public PublishedFileId_t(ulong value) {
            m_PublishedFileId = value;
        }

        public static explicit operator PublishedFileId_t(ulong value) { return new PublishedFileId_t(value); }
        public override string ToString() { return m_PublishedFileId.ToString(CultureInfo.InvariantCulture); }
    }

    public struct UGCQueryHandle_t {
        public ulong m_UGCQueryHandle;

        public override string ToString() { return m_UGCQueryHandle.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Handle of an item update opened by StartItemUpdate; 0 is the invalid handle.</summary>
    public struct UGCUpdateHandle_t {
        public ulong m_UGCUpdateHandle;

        public UGCUpdateHandle_t(ulong value) {
            m_UGCUpdateHandle = value;
        }
    }

    public struct SteamUGCDetails_t {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public EWorkshopFileType m_eFileType;
        public AppId_t m_nCreatorAppID;
        public AppId_t m_nConsumerAppID;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public ulong m_ulSteamIDOwner;
        public uint m_rtimeCreated;
        public uint m_rtimeUpdated;
        public uint m_rtimeAddedToUserList;
        public ERemoteStoragePublishedFileVisibility m_eVisibility;
        public bool m_bBanned;
        public bool m_bAcceptedForUse;
        public bool m_bTagsTruncated;
        public string m_rgchTags;
        public ulong m_hFile;
        public ulong m_hPreviewFile;
        public string m_pchFileName;
        public int m_nFileSize;
        public int m_nPreviewFileSize;
        public string m_rgchURL;
        public uint m_unVotesUp;
        public uint m_unVotesDown;
        public float m_flScore;
        public uint m_unNumChildren;
    }

    public struct SteamUGCQueryCompleted_t {
        public const int k_iCallback = 3401;
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
        public uint m_unTotalMatchingResults;
        public bool m_bCachedData;
    }

    public struct SteamUGCRequestUGCDetailsResult_t {
        public const int k_iCallback = 3402;
        public SteamUGCDetails_t m_details;
        public bool m_bCachedData;
    }

    public struct CreateItemResult_t {
        public const int k_iCallback = 3403;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t {
        public const int k_iCallback = 3404;
        public EResult m_eResult;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct ItemInstalled_t {
        public const int k_iCallback = 3405;
        public AppId_t m_unAppID;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageSubscribePublishedFileResult_t {
        public const int k_iCallback = 1313;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct RemoteStorageUnsubscribePublishedFileResult_t {
        public const int k_iCallback = 1315;
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }
}

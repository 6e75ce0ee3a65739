/*
 * Holds one product query: SearchRequest carries the content kind, brand, search text, filters, a
 * total filled in from responses, and a SearchOffset giving the position as either an entry index
 * or a page index. SearchOffset converts between the two with its pageSize.
 */
using System.Collections.Generic;

public class SearchOffset {

    public enum EOffsetType {
        ENTRY,
        PAGE
    }

    public EOffsetType type;
    public int offset;
    public int pageSize;

    public SearchOffset(int offset = 0, EOffsetType type = EOffsetType.ENTRY, int pageSize = 18) {
        this.type = type;
        this.offset = offset;
        this.pageSize = pageSize;
    }

    /// <summary>
    /// ENTRY returns the offset as is; PAGE multiplies by pageSize, e.g. page 2 with size 18 → 36.
    /// </summary>
    public int GetEntryOffset() {
        int offset = 0;
        switch (type) {
            case EOffsetType.ENTRY:
                offset = this.offset;
                break;
            case EOffsetType.PAGE:
                offset = this.offset * this.pageSize;
                break;
            default:
                break;
        }
        return offset;
    }

    /// <summary>
    /// ENTRY divides by pageSize with integer division, e.g. entry 40 with size 18 → page 2; PAGE
    /// returns the offset as is.
    /// </summary>
    public int GetPageOffset() {
        int offset = 0;
        switch (type) {
            case EOffsetType.ENTRY:
                offset = this.offset / pageSize; 
                break;
            case EOffsetType.PAGE:
                offset = this.offset;
                break;
            default:
                break;
        }
        return offset;
    }

}

public class SearchRequest {

    public enum ESearchContent {
       ALL, COLLECTION, WISHLIST
    }

    public EBrand brand;
    public ESearchContent content;
    public string searchString;
    public List<string> filters;
    public SearchOffset searchOffset;
    public int totalCount;

    //all
    public SearchRequest(ESearchContent content, SearchOffset searchOffset, EBrand brand = EBrand.NONE, string searchString = "", List<string> filters = null) {
        this.content = content;
        this.brand = brand;
        this.searchString = searchString;
        this.filters = filters;
        this.searchOffset = searchOffset;
    }

    /// <summary>
    /// Adds nb to the raw offset without regard to the offset type.
    /// </summary>
    public void AddOffset(int nb) {
        searchOffset.offset += nb;
    }
}

using MediaAssistant.Core.UseCases.MediaSearch;
using System.Collections.Generic;

namespace MediaAssistant.Core.UseCases.MediaSearch
{
    /// <summary>
    /// IDと値で使われるクラス
    /// ベンダ、媒体名、媒体タイプなどの値
    /// </summary>
    public class QueryKeyEntity
    {
	    /// <summary>
        /// ID
        /// </summary>
	    public int ID { get; set; }

	    /// <summary>
        /// 文字列
        /// </summary>
	    public string Name { get; set; }
    }

    /// <summary>
    /// MediaInfoに掛け合わせるパラメータ群
    /// </summary>
    public class QueryKeys
    {
	    /// <summary>
        /// ベンダ
        /// </summary>
	    public List<QueryKeyEntity> MediaVendors { get; set; }

	    /// <summary>
        /// 媒体タイプ
        /// </summary>
	    public List<QueryKeyEntity> MediaTypes { get; set; }

	    /// <summary>
        /// 媒体グループ
        /// </summary>
	    public List<QueryKeyEntity> MediaGroup { get; set; }
    }
}

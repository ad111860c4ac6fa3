namespace Allavik.ELibrary
{
    using System;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 이미 사용/이용한 도서에 대한 정보 저장 클래스.
    /// </summary>
    [DataContract]
    public class UsedContentInfo
    {
        /// <summary>
        /// 이용한 도서
        /// </summary>
        private System.Collections.Generic.HashSet<string> usedContents = new System.Collections.Generic.HashSet<string>();

        /// <summary>
        /// Gets or sets 이용한 도서.
        /// </summary>
        [DataMember]
        [XmlElement("entry")]
        public System.Collections.Generic.HashSet<string> UsedContents
        {
            // HashSet ignores duplicates and uses the default case-sensitive string comparison, so
            // IDs that differ only in case are distinct entries.
            get
            {
                return this.usedContents;
            }

            set
            {
                this.usedContents = value;
            }
        }

        /// <summary>
        /// 언론사 별 도서 목록에 도서 목록 추가.
        /// </summary>
        /// <param name="agentId">언론사 ID</param>
        /// <param name="userId">사용자 ID</param>
        /// <param name="contentId">도서 ID</param>
        public void AddContent(string agentId, string userId, string contentId)
        {
            // 있으면 추가 안됨
            this.usedContents.Add(agentId + userId + contentId);
        }

        /// <summary>
        /// 언론사 별 도서 목록 확인.
        /// </summary>
        /// <param name="agentId">언론사 ID</param>
        /// <param name="userId">사용자 ID</param>
        /// <param name="contentId">도서 ID</param>
        /// <returns>이미 이용한 적이 있으면 true, 아니면 false</returns>
        public bool IsUsed(string agentId, string userId, string contentId)
        {
            // The key must be built exactly as in AddContent: the three IDs joined with no
            // separator. So "a","bc","d" and "ab","c","d" match the same entry.
            return this.usedContents.Contains(agentId + userId + contentId);
        }
    }
}

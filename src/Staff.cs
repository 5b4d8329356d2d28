/*
 * An asset describing a staff member: a level table, tuning values for operations and trouble,
 * accepted order lists, and conversation block names. It also keeps a runtime link to a
 * StaffEntity through SetEntity and GetEntity. Because that field is private and has no
 * SerializeField, Unity does not save it with the asset.
 */
using System.Collections.Generic;

namespace BRIMELIN {
  // バリスタ、ビジターの区別はMainモードで行うため、
  // Staff.Specialityとして冗長に定義する必要はないと判断
  [UnityEngine.CreateAssetMenu(menuName = "BRIMELIN/Data/Staff")]
  public class Staff : ImportableObjectBase {
    public StaffLevel level;
    public float operationSuccessRateForDishRank;
    public float troubleWorkSkipRate;
    public GameTime troubleWaitTime;
    public string troubleIdleAnimationName;
    public EmotionEffect troubleEmotion;
    public List<OrderList> acceptOrders;// 受注条件
    public string goodOperationConversation;
    public string badOperationConversation;
    public string troubleConversation;
    public NpcState trobuleResetState;
    public GameTime troubleResetAfterInvalidTime; //トラブルを解消したあとワークスキップが無効になる時間

    private StaffEntity entity;
    /// <summary>
    /// A linear search for the entry whose level matches; if none matches, the last entry's
    /// requirement is used, e.g. asking for level 99 in a table that ends at level 10 returns level
    /// 10's value.
    /// </summary>
    public int GetLevelRequirementExperiences(int targetLevel)
    {
      foreach(var status in level.list)
      {
        if(status.level == targetLevel)
        {
          return status.requirementExperiences;
        }
      }
      return level.list[level.list.Count-1].requirementExperiences;
    }

    public virtual string GetOperationEvaluateConversationBlock(bool good) {
      if(good) {
        return goodOperationConversation;
      } else {
        return badOperationConversation;
      }
    }

    public virtual string GetTroubleConversation() {
      return troubleConversation;
    }

    public StaffEntity GetEntity() {
      return entity;
    }

    public void SetEntity(StaffEntity entity) {
      this.entity = entity;
    }
  }
}

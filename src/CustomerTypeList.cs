/*
 * Editor-creatable asset type specialising ImportableObjectList for CustomerType, with no members.
 */
using UnityEngine;

namespace BRIMELIN
{
    [CreateAssetMenu(menuName = "BRIMELIN/Data/Lists/CustomerTypeList")]
    public class CustomerTypeList : ImportableObjectList<CustomerType>
    {
    }
}

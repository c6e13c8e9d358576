/*
 * Builds WorkpassKey values from either a ContractWorkpassProvider or a stored Workpass entity, so
 * that the two sources can be matched in hashed collections. The comparer treats two keys as equal
 * when date, membership, status and the empty and on-call flags agree. Range end, error text,
 * violation type and the invalid flag are carried along but never affect equality.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
    public struct WorkpassKey
    {
        public DateTime AccountDate {get;set;}
        public DateTime RangeEnd {get;set;}
        public Int32 ResourceMembershipId {get;set;}
        public WorkpassStatus Status {get;set;}
        public ViolationType ViolationType {get;set;}
        public bool IsInvalid {get;set;}
        public string ErrorText {get;set;}
        public bool IsEmpty {get;set;}
        public bool IsOnCall {get;set;}
    }

    public class WorkpassKeyComparer: IEqualityComparer<WorkpassKey>
    {
    	/// <summary>
    	/// Provider keys always set IsInvalid to false.
    	/// </summary>
    	public static WorkpassKey GetKeyFromProvider(ContractWorkpassProvider w)
    	{
    		return new WorkpassKey 
            { 
                AccountDate = w.WorkpassTime, 
                RangeEnd = w.RangeEnd, 
                ResourceMembershipId = w.ResourceMembershipId, 
                ErrorText = w.ViolationDescription,
                Status = w.Status,
                ViolationType = w.ViolationType,
                IsInvalid = false,
                IsEmpty = w.IsEmptyWorkday,
                IsOnCall = w.IsOnCall
            };
    	}

        /// <summary>
        /// Fills the same fields the same way as GetKeyFromProvider, so keys from either method
        /// compare equal for the same provider.
        /// </summary>
        public static WorkpassKey GetMergeKeyFromProvider(ContractWorkpassProvider w)
        {
            return new WorkpassKey 
            { 
                AccountDate = w.WorkpassTime, 
                RangeEnd = w.RangeEnd, 
                ResourceMembershipId = w.ResourceMembershipId, 
                ErrorText = w.ViolationDescription,
                Status = w.Status,
                ViolationType = w.ViolationType,
                IsInvalid = false,
                IsEmpty = w.IsEmptyWorkday,
                IsOnCall = w.IsOnCall
            }; 
        }

    	public static WorkpassKey GetKeyFromEntity(Workpass w)
    	{
    		WorkpassKey key = new WorkpassKey();
    		// Reading Value throws InvalidOperationException when the entity has no AccountDate.
    		key.AccountDate = w.AccountDate.Value;
    		// A missing range end becomes DateTime.MinValue rather than staying null.
    		key.RangeEnd = w.RangeEnd ?? DateTime.MinValue;
    		key.ResourceMembershipId = w.ResourceMembershipId;
    		key.ErrorText = w.ErrorText;
    		key.Status = w.Status;
            key.ViolationType = w.ViolationType;
    		key.IsInvalid = w.IsInvalid;
            // Both flags come from the single Type value, so an entity key never has both set.
            key.IsEmpty =  w.Type == WorkpassType.EMPTY_WORKDAY;
            key.IsOnCall = w.Type == WorkpassType.ON_CALL;      
    		return key;
    	}

        public bool Equals(WorkpassKey x, WorkpassKey y)
        {
        	if (x.AccountDate != y.AccountDate)
        		return false;
        	if (x.ResourceMembershipId != y.ResourceMembershipId)
        		return false;
        	if (x.Status != y.Status)
        		return false;
            if (x.IsEmpty != y.IsEmpty)
                return false;
            if (x.IsOnCall != y.IsOnCall)
                return false;
        	return true;
        }

        public int GetHashCode(WorkpassKey obj)
        {
            // The hash XORs a subset of the fields that Equals compares, so equal keys always hash
            // alike. IsEmpty is left out, so keys that differ only there land in the same bucket
            // but still compare unequal.
            return 	obj.AccountDate.GetHashCode() 
            		^ obj.ResourceMembershipId.GetHashCode() 
            		^ obj.Status.GetHashCode() ^ obj.IsOnCall.GetHashCode();
        }

        public readonly static IEqualityComparer<WorkpassKey> Instance = new WorkpassKeyComparer();
        /// <summary>
        /// This is a separate object with the same comparison as Instance.
        /// </summary>
        public readonly static IEqualityComparer<WorkpassKey> MergeInstance = new WorkpassKeyComparer();
    }
}

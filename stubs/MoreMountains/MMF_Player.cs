// Stand-in for Feel's MMF_Player and MMF_Feedback (no Feel here): a player that initializes its
// feedback list once, then plays or stops every active feedback in it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    [AddComponentMenu("More Mountains/Feedbacks/MMF Player")]
    public class MMF_Player : MonoBehaviour
    {
        public List<MMF_Feedback> FeedbacksList = new List<MMF_Feedback>();
        public float FeedbacksIntensity = 1f;

        public bool IsInitialized { get; private set; }

        protected virtual void Start() => Initialization();

        /// <summary>Gives every feedback this player as its owner; runs once, on Start or on the first play.</summary>
        public virtual void Initialization()
        {
            IsInitialized = true;
            foreach (MMF_Feedback feedback in FeedbacksList)
            {
                if (feedback != null && feedback.Owner != this) feedback.Initialization(this);
            }
        }

        public virtual void PlayFeedbacks() => PlayFeedbacks(transform.position, FeedbacksIntensity);

        /// <summary>An inactive or disabled player plays nothing.</summary>
        public virtual void PlayFeedbacks(Vector3 position, float feedbacksIntensity = 1f)
        {
            if (!isActiveAndEnabled) return;
            Initialization();
            foreach (MMF_Feedback feedback in FeedbacksList) feedback?.Play(position, feedbacksIntensity);
        }

        public virtual void StopFeedbacks()
        {
            foreach (MMF_Feedback feedback in FeedbacksList)
            {
                if (feedback != null && feedback.Owner == this) feedback.Stop(transform.position, FeedbacksIntensity);
            }
        }
    }

    [Serializable]
    public abstract class MMF_Feedback
    {
        public bool Active = true;

        public MMF_Player Owner { get; set; }

        /// <summary>How long the feedback lasts once played, in seconds.</summary>
        public virtual float FeedbackDuration => 0f;

        public virtual bool HasRandomness => false;

        public virtual void Initialization(MMF_Player owner)
        {
            Owner = owner;
            CustomInitialization(owner);
        }

        public virtual void Play(Vector3 position, float feedbacksIntensity = 1f)
        {
            if (Active) CustomPlayFeedback(position, feedbacksIntensity);
        }

        public virtual void Stop(Vector3 position, float feedbacksIntensity = 1f) => CustomStopFeedback(position, feedbacksIntensity);

        protected virtual void CustomInitialization(MMF_Player owner)
        {
        }

        protected abstract void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1.0f);

        protected virtual void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1.0f)
        {
        }
    }
}

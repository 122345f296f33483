/*
 * Holds one parsed dialogue step: the question lines sharing an AskId, plus answer choices whose
 * To names what follows.
 */
using System.Collections.Generic;

public class ContentInfo {
    public string AskId;
    public List<QuestionInfo> Question = new List<QuestionInfo>();
    public List<AnswerInfo> Answer;
}

public class QuestionInfo {
    public string AskName;
    public string AskAvatar;
    public string AskStr;
}

public class AnswerInfo {
    public string Word;
    public string To;
}

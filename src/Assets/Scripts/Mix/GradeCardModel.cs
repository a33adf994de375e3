/// <summary>
/// 등급 카드 모델 : 조합 재료 중 카드 대신 등급만 지정된 것 (CardData.getGradeCardModel, id -1001 ~ -5005)
/// </summary>
public class GradeCardModel
{
	public int grade;

	public static implicit operator GradeCardModel(CardModel model)
	{
		if (model == null)
		{
			return null;
		}

		GradeCardModel gradeModel = new GradeCardModel();
		gradeModel.grade = model.grade;
		return gradeModel;
	}
}
